/// <summary>
/// Imported by AchievementHandler and Block; nothing in it is used.
/// </summary>
namespace Make7Data
{
}
