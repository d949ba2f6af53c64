using UnityEngine;

#if UNITY_ANDROID
using PriveLio;
#endif

public static class M7Alarm {
	private const int DAILY_ALARM_HOUR = 18;
	private const int DAILY_ALARM_DAYS = 5;

	public static void RegisterDailyRewardAlarm() {
#if UNITY_ANDROID
		Alarm.AllUnregister();

		string start = PlayerPrefs.GetString("REWARD_START", "NONE");
		if (start == "NONE") {
			return;
		}

		System.TimeSpan elapsed = (System.DateTime.Now - System.DateTime.Parse(start));
		if (elapsed.Days >= 7) {
			return;
		}

		System.DateTime target = System.DateTime.Now.AddDays(1);

		int index = -1;
		for (int n = 0; n < 7; n++) {
			if (PlayerPrefs.GetString("REWARD_" + n, "NONE").Equals("NONE")) {
				index = n;
				break;
			}
		}

		int coin = DailyRewardPopupHandler.GetRewardCoin(index);
		if (index > -1) {
			string title = "Make7! Hexa Puzzle";
			string msg = string.Empty;

			if (index == 0) {
				msg = string.Format("Get daily reward and make more lucky7! It has just started!");
			} else if ((7 - index) == 1) {
				msg = string.Format("Get daily reward and make more lucky7! It ends today!");
			} else {
				msg = string.Format("Get daily reward and make more lucky7! Only {1} days left!",
					coin,
					7 - index);
			}

			Alarm.Register("DailyRewardAlarm", title, msg, target, false);

		}
#endif
	}

	public static void UnregisterDailyRewardAlarm() {
#if UNITY_ANDROID
		Alarm.Unregister("DailyRewardAlarm");
#endif
	}

	public static void RegisterDailyAlarm() {
#if UNITY_ANDROID
		if(IsExpiredSevenDaysDailyReward() == false) {
			return;
		}

		UnregisterDailyAlarm();

		string[] texts = new string[] {
			"Wake up your brain with make7!",
			"Break out of everyday boredom! Play make7!",
			"Outdo yourself with make7!",
			"Play make7! Make you smarter!",
		};

		System.TimeSpan now = System.DateTime.Now.TimeOfDay;

		// 오후 6시에 알림을 줍니다.
		if (now.Hours < DAILY_ALARM_HOUR) {
			for (int day = 0; day < DAILY_ALARM_DAYS; day++) {
				int n = Random.Range(0, texts.Length);

				string title = "Make7! Hexa Puzzle";
				string msg = texts[n];

				System.DateTime target = System.DateTime.Now.AddHours(DAILY_ALARM_HOUR - System.DateTime.Now.Hour).AddDays(day);
				Alarm.Register("DailyAlarm" + day, title, msg, target, false);
			}

			PlayerPrefs.Save();
		}
#endif
	}

	public static void UnregisterDailyAlarm() {
#if UNITY_ANDROID
		if (PlayerPrefs.HasKey("DailyAlarm")) {
			PlayerPrefs.DeleteKey("DailyAlarm");
			PlayerPrefs.Save();
		}

		for(int day = 0; day < DAILY_ALARM_DAYS; day++) {
			Alarm.Unregister("DailyAlarm" + day);
		}

		Alarm.AllUnregister();

		PlayerPrefs.Save();
#endif
	}

	private static bool IsExpiredSevenDaysDailyReward() {

		bool isExpired = false;
		string start = PlayerPrefs.GetString("REWARD_START", "NONE");
		if (start == "NONE") {
			return false;
		}

		System.TimeSpan elapsed = (System.DateTime.Now - System.DateTime.Parse(start));
		if (elapsed.Days >= 7) {
			isExpired = true;
		} else {
			isExpired = false;
		}

		return isExpired;
	}
}
