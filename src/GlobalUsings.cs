global using static CompetitionSetup;
global using IceEngine;
global using NorvaDex;
global using NetworkSystem = UnityEngine.Networking.NetworkSystem;
