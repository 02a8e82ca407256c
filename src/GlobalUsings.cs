global using static CompetitionSetup;
global using IceEngine;
