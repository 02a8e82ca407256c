// Configure.cs imports this namespace of the game's; none of its names are used there.
namespace IgnorantOfficial
{
}
