/*
 * Fetches a cross-promotion banner for this platform and the player's country, shows the first
 * banner's image, and wires a close button and a store button to it. Start runs as a coroutine: it
 * waits until Listener reports a country code, then makes two chained web requests (the JSON list,
 * then the image). Two flags on App carry the state: IsLoadedCrossPromotion turns true only once
 * the sprite is in place, and ShowAD sets IsShowingCrossPromotion. SelfDestroy clears both flags
 * and removes the object. It is called on any failure, on an empty list, on app pause and from the
 * lobby watchers at the end of Start.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Events;
using Prilarix;
using UniRx;
using UniRx.Triggers;
using System;
using System.Collections.Generic;
using MiniJSON;



/*==============================================
교차배너 URL Request

os : 운영체제
id : 보내는 게임의 패키지명
country : 국가코드
screen : 원하는 이미지 화면 비율
result :{“notilistcnt” : 개수, “notilist” : [{“id” : “이동시킬앱패키지명”, “url” : “배너이미지주소"},{“id” : “이동시킬앱패키지명”,	“url” : “배너이미지주소"}]}
==============================================*/

public class UICrossPromotion : MonoBehaviour
{
    public Image PromotionImage;
    public Button Close;
    public Button GoToMarket;

    public GetCountryISO Listener;

    const string requestURL = @"http://cross.example/ExtNotify/ExtNotify.aspx?";

    IEnumerator Start()
    {
        if (!PhoneInfo.IsEnableNetwork)//안되면 바로 처리.
        {
            SelfDestroy();
            yield break;
        }
        App app = App.Instance;
        // Reset so the lobby watcher below treats the banner as missing until the image has
        // actually arrived.
        app.IsLoadedCrossPromotion = false;
        // The image stays hidden after loading; only ShowAD reveals it.
        PromotionImage.gameObject.SetActive(false);

        string os = Application.platform == RuntimePlatform.IPhonePlayer ? "iOS" : "aos";
        string id = Application.platform == RuntimePlatform.IPhonePlayer ? "YOUR_APP_STORE_ID" : "com.velrovo.zombie";
        string country = Listener.ISOCode; // "kr"
        // Polls once per frame for as long as the listener's code stays null or empty, so the
        // request is never sent without a country.
        while (string.IsNullOrEmpty(country))
        {
            yield return null;
            country = Listener.ISOCode;
        }

        try
        {
            string _os = string.Format("os={0}&", os);
            string _id = string.Format("id={0}&", id);
            string _country = string.Format("country={0}&", country);
            string _screen = "screen=col";

            // With country kr on a non-iPhone device, the query ends in
            // os=aos&id=…&country=kr&screen=col; the screen parameter comes last, so it carries no
            // trailing ampersand.
            string url = requestURL + _os + _id + _country + _screen;

            int notilistcnt = 0;
            string gotoID = string.Empty;
            string imgURL = string.Empty;

            ObservableWWW.Get(url).Subscribe(www =>
            {
                var result_dic = (Dictionary<string, object>)MiniJSON.Json.Deserialize(www);

                notilistcnt = (int)result_dic["notilistcnt"];

                // An empty list removes the promotion before any image request is made.
                if (notilistcnt == 0)
                {
                    SelfDestroy();
                    return;
                }

                IList<object> getnotilist = (IList<object>)result_dic["notilist"];
                // Only the first banner entry is used; any further entries are ignored.
                var nlist = (Dictionary<string, object>)getnotilist[0];

                gotoID = (string)nlist["id"];
                // The list entry's address is extended with a .png suffix before it is downloaded.
                imgURL = (string)nlist["url"] + ".png";

                // AddTo ties this subscription to the GameObject, so destroying the object
                // disposes of it.
                ObservableWWW.GetWWW(imgURL)
                    .Select(img =>
                    {
                        // Cuts a fixed 480 by 800 region from the texture's bottom-left origin,
                        // with the pivot at that corner.
                        return Sprite.Create(img.texture, new Rect(0, 0, 480, 800), Vector2.zero);
                    })
                    .Subscribe(spr =>
                    {
                        PromotionImage.sprite = spr;
                        // The store link is chosen by platform: an App Store address on iPhone, a
                        // market: scheme link elsewhere. Both use the id from the list entry.
                        string gotoUrl = Application.platform == RuntimePlatform.IPhonePlayer ? string.Format("http://itunes.apple.com/app/id{0}?mt=8", gotoID) : string.Format("market://details?id={0}", gotoID);
                        // First() makes each button answer a single click. Close removes the whole
                        // promotion.
                        Close.OnClickAsObservable().First().Subscribe(_ =>
                        {
                            SelfDestroy();
                        });

                        // Opening the store leaves the promotion in place.
                        GoToMarket.OnClickAsObservable().First().Subscribe(_ =>
                        {
                            Application.OpenURL(gotoUrl);
                        });
                        // Set last, after both buttons are wired, so the flag means the banner is
                        // fully usable.
                        app.IsLoadedCrossPromotion = true;

                    }, (Exception e) =>
                    {
                        SelfDestroy();
                    }).AddTo(gameObject);

            }, (Exception e) =>
            {
                SelfDestroy();
            }).AddTo(gameObject);
        }
        catch (Exception)
        {
            // Exceptions thrown while building the URL or subscribing also remove the promotion.
            SelfDestroy();
        }

        // Checked every frame. Once the lobby is the current scene, a banner that hasn't finished
        // loading is removed, even if its download is still running.
        this.UpdateAsObservable().Where(_ => app.CurrentScene == eScene.Lobby).Where(x => app.IsLoadedCrossPromotion == false).Subscribe(_ =>
        {
            SelfDestroy();
        });

        // In the lobby, a Tutorial value of 200 or less removes the promotion, whether or not it
        // loaded.
        this.UpdateAsObservable().Where(_ => app.CurrentScene == eScene.Lobby).Where(x => app.UserProperty.Tutorial <= 200).Subscribe(_ =>
        {
            SelfDestroy();
        });


    }

    /// <summary>
    /// Does not check IsLoadedCrossPromotion; it only marks the banner as showing and reveals the
    /// image.
    /// </summary>
    public void ShowAD()
    {
        App.Instance.IsShowingCrossPromotion = true;
        PromotionImage.gameObject.SetActive(true);
    }

    /// <summary>
    /// Pausing the application discards the promotion rather than keeping it for the return.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus == true)
        {
            SelfDestroy();
        }
    }

    public void SelfDestroy()
    {
        // Deactivated first because Destroy takes effect only at the end of the frame; this hides
        // the banner at once.
        gameObject.SetActive(false);
        App.Instance.IsShowingCrossPromotion = false;
        App.Instance.IsLoadedCrossPromotion = false;
        Destroy(gameObject);
    }
}
