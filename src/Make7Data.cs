/// <summary>
/// Imported by AchievementHandler and Block; nothing in it is used yet.
/// </summary>
namespace Make7Data
{
}
