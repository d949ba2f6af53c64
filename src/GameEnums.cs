/// <summary>
/// Game-wide enumerations for difficulty, direction, game and item modes, IAP engagement, locales,
/// messenger listener policy, page icon alignment, pause close reasons, play mode and stretch side.
/// Each starts at zero, and LocaleType.MAX_LOCALE equals the locale count, five.
/// </summary>
public enum DIFFICULTY
{
	EASY = 0,
	MEDIUM,
	HARD,
}

public enum DIRECTION
{
	NONE = 0,
	UP,
	DOWN,
	LEFT,
	RIGHT,
	RANDOM,
}

public enum GAME_MODE
{
	NORMAL = 0,
	BLOCK3,
	BOMB,
}

public enum IAPEngagementType
{
	NONE = 0,
	OVERLAY,
	END_CARD,
	AUTOMATIC,
}

public enum ITEM_MODE
{
	NONE = 0,
	HAMMER,
}

public enum LocaleType
{
	EN = 0,
	SE,
	DK,
	NO,
	DE,
	MAX_LOCALE,
}

public enum MessengerMode
{
	DONT_REQUIRE_LISTENER = 0,
	REQUIRE_LISTENER,
}

public enum PAGE_ICON_ALIGN
{
	DISABLE = 0,
	TOP,
	BOTTOM,
}

public enum PAUSED_CLOSE_TYPE
{
	HOME = 0,
	SETTINGS,
	RESET,
	CLOSE,
}

public enum PLAY_MODE
{
	PLAY = 0,
	TUTORIAL,
	BOMBTUTORIAL,
}

public enum STRETCH_SIDE
{
	VIRTICAL = 0,
	HORIZONTAL,
	BOTH,
}
