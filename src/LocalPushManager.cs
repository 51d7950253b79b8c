/*
 * Schedules at most one local notification, for whichever tracked game timer is picked. Start
 * caches App data and registers alert, badge and sound types with NPBinding, so Start must run
 * before RegisterNotification uses app. RegisterNotification cancels earlier notifications, works
 * out the time left on the dispatch, showdown and overload timers, and picks one. It schedules
 * that through SetNotification, then cancels everything again if the fire time falls in quiet
 * hours.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using VoxelBusters.NativePlugins;

public class LocalPushManager : MonoBehaviour {

	App app;
	UserProperty userProperty;
	GameData gameData;
	private enum PushType
	{
		Dispatch,
		Showdown,
		Overload,
		ShowDownOpened,
		
	}
	// Use this for initialization
	void Start () 
	{
		app = App.Instance;
		userProperty = app.UserProperty;
		gameData = app.GameData;

		//푸시 알림 
		//Push Notification 기능이 있다고 알려줍니다
		NotificationType types = NotificationType.Alert | NotificationType.Badge | NotificationType.Sound;
		NPBinding.NotificationService.RegisterNotificationTypes(types);	
		
	}

	public void Teststes()
	{
		SetNotification("이거슨 테스트 알림", "알람 테스트를 합니다 어떻게 나오냐아??", 10f);
	}
	public void RegisterNotification () 
	{
		// Read again here because the user data may not have been loaded yet when Start ran.
		userProperty = app.UserProperty;
		gameData = app.GameData;

		if (userProperty == null)
		{
			return;
		}

		if (userProperty != null && !userProperty.PushNotice)
		{
			return;
		}

		CancelAllNotification();

		// 컨텐츠별 등록알림을 위해 시간 구하기
		var dispatchNotIgniteCoolTime = userProperty.Dispatch.ScheduledFinishTime - app.CurrentTime;
		// The showdown reminder targets the moment ShowdownOpenDuration before the ShowdownClose
		// cooldown ends.
		var notIgniteCoolTime = userProperty.CoolTimeDic[eCoolTime.ShowdownClose] - gameData.ShowdownOpenDuration - app.CurrentTime;
		var overloadAdBuffCoolTime = userProperty.CoolTimeDic[eCoolTime.Overload] - app.CurrentTime;
		
		var pushDictionary = new Dictionary<PushType, TimeSpan>(3)
		{
			{PushType.Dispatch, dispatchNotIgniteCoolTime},
			{PushType.Showdown, notIgniteCoolTime},
			{PushType.Overload, overloadAdBuffCoolTime},
		};

		// The loop ends on the entry with the largest positive time left, with ties going to the
		// later entry. For example, Dispatch 10 min, Showdown 40 min and Overload 20 min give
		// Showdown. Dispatch -5 min and Overload 20 min, with Showdown skipped, give Overload.
		var pushIndex = PushType.Dispatch;
		var haveNextPush = false;
		foreach (var _pd in pushDictionary)
		{
			
			var curIndexPushTime = pushDictionary[pushIndex];

			if (TimeSpan.Zero < _pd.Value && curIndexPushTime <= _pd.Value)
			{
				// 카오스메이커가 0일때는 무시하는 부분
				if (_pd.Key == PushType.Showdown && userProperty.MonsterKillCountDic[2001] == 0)
				{
					// A zero count under key 2001 removes Showdown from the choice; the other
					// entries still compete.
					continue;
				}
				pushIndex = _pd.Key;
				haveNextPush = true;
			}
		}

		// 조건 만족하지 않는 경우 종료
		if (!haveNextPush)
		{
			return;
		}

		// 카오스메이커가 30분 전인 경우라면, 카오스메이커가 나타날 시간에 알림이 온다.
		if (pushIndex != PushType.Dispatch && pushDictionary[pushIndex].TotalMinutes < 30f && userProperty.MonsterKillCountDic[2001] > 0)
		{
			// This applies to Overload as well as Showdown. Any non-Dispatch pick under 30
			// minutes, such as 20, becomes ShowDownOpened, which fires at ShowdownClose plus
			// ShowdownCoolTime instead.
			pushIndex = PushType.ShowDownOpened;
		}

		// 카오스메이커 시간을 초기화한다.
		DateTime notificationTime = DateTime.Now - TimeSpan.FromSeconds(1f);
		
		
		// notificationTime starts one second in the past. If the chosen case schedules nothing, it
		// stays in the past and the quiet-hours check below is skipped.
		switch (pushIndex)
		{
			case PushType.Dispatch :
				if (userProperty.Dispatch.IsDispatched)
				{
					SetNotification(81000001, 81000002, dispatchNotIgniteCoolTime);
					notificationTime += dispatchNotIgniteCoolTime;
				}
				break;
			case PushType.Showdown :
				if (userProperty.MonsterKillCountDic[2001] > 0 && notIgniteCoolTime > TimeSpan.Zero)
				{
					SetNotification(81000011, 81000012, notIgniteCoolTime);
					notificationTime += notIgniteCoolTime;
				}
				break;
			case PushType.Overload:
				// An overload reminder is sent only while the time left is shorter than the
				// configured ad-buff cooldown.
				if (overloadAdBuffCoolTime > TimeSpan.Zero && overloadAdBuffCoolTime < gameData.CoolTimeADBuff[eCoolTime.Overload])
				{
					SetNotification(81000021, 81000022, overloadAdBuffCoolTime);
					notificationTime += overloadAdBuffCoolTime;
				}
				break;
			case PushType.ShowDownOpened :
				if (userProperty.MonsterKillCountDic[2001] > 0)
				{
					var openTime = userProperty.CoolTimeDic[eCoolTime.ShowdownClose] + gameData.ShowdownCoolTime - app.CurrentTime;
					SetNotification(81000011, 81000012,
						openTime);
					notificationTime += openTime;
				}
				break;
		}
		// 만일 오후 9시 이후, 아침 8시 이전이라면, 알람을 보내지 않고 기존 알람을 지운다.
			
		if (notificationTime > DateTime.Now)
		{
			// Uses the local clock. A fire hour from 21 to 23 or from 0 to 7, for example 22:30,
			// cancels all notifications, including the one just scheduled.
			var cannotNotificaitonTime = false;
			
			if (notificationTime.Hour >= 21)
			{
				cannotNotificaitonTime = true;
			}
			else if (notificationTime.Hour < 8)
			{
				cannotNotificaitonTime = true;
			}

			if (cannotNotificaitonTime)
			{
				CancelAllNotification();
			}
		}
		
	}
	public void CancelAllNotification()
	{
		// At the title the user's data is not loaded yet, and what the last session scheduled is taken back.
		if (userProperty != null && !userProperty.PushNotice)
		{
			return;
		}
		NPBinding.NotificationService.CancelAllLocalNotification();
	}
	
	
	void SetNotification(int titleStringID , int contentsStringID, TimeSpan remainTime)
	{
		var title = App.Instance.Lang.Word(titleStringID);
		var content = App.Instance.Lang.Word(contentsStringID);

		// Passes the TimeSpan as fractional seconds; for example, 1 h 30 min becomes 5400.
		SetNotification(title, content, remainTime.TotalSeconds);
	}

	void SetNotification(string title, string content , double remainTimeTotalSec)
	{
		/// AndroidSpecific 푸시
		CrossPlatformNotification.AndroidSpecificProperties _androidSpecificProperties = new CrossPlatformNotification.AndroidSpecificProperties();
		// The title is set only on the Android-specific properties, while AlertBody is shared by
		// both platforms.
		_androidSpecificProperties.ContentTitle = title;
		// IOS Push
		CrossPlatformNotification _notification = new CrossPlatformNotification();
		_notification.AlertBody = content;
		// FireDate is computed from local DateTime.Now, the same clock used for the quiet-hours
		// check.
		_notification.FireDate = DateTime.Now.AddSeconds(remainTimeTotalSec);
		_notification.RepeatInterval = eNotificationRepeatInterval.NONE;
		_notification.AndroidProperties = _androidSpecificProperties;
		NPBinding.NotificationService.ScheduleLocalNotification(_notification);

	}
}
