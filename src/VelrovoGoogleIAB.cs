/*
 * Bridges Unity to a Java billing object reached through the current Android activity. Instance
 * finds or creates one persistent GameObject. GetVelrovoGoogleJavaObject fetches the activity once
 * and gives it this GameObject's name. The public methods call Java methods by name, and the
 * lowercase on* methods take string results and re-raise them through the public delegates.
 * Initialize must run before a price result arrives, because onRecivedSKUPrice matches prices to
 * the skuCodes it stores.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VelrovoGoogleIAB : MonoBehaviour 
{
	private static VelrovoGoogleIAB _instance;

	/// <summary>
	/// Prefers an instance already in the scene. Otherwise it creates a GameObject that survives
	/// scene loads. Its name is what GetVelrovoGoogleJavaObject registers with Java.
	/// </summary>
	public static VelrovoGoogleIAB Instance
	{
		get {
			
			if (null == _instance)
			{
				_instance = FindObjectOfType(typeof(VelrovoGoogleIAB)) as VelrovoGoogleIAB;
				if(!_instance)
				{
					GameObject container = new GameObject();
					container.name = "VelrovoGoogleIAB";
					_instance = container.AddComponent(typeof(VelrovoGoogleIAB)) as VelrovoGoogleIAB;
					DontDestroyOnLoad(container);
				}
			}
			return _instance;
		}
	}

	public string GAME_ID   = "0000";
	public string FREE_GAME = "0";
	public string CHARGE_GAME = "1";
	
	/// <summary>
	/// Setup and error codes arrive as strings. onSetupFinished and onError parse them to int
	/// before listeners compare them with these values; InAppPurchaseManager checks 0 for success
	/// and -1005 for a user cancel.
	/// </summary>
	public static int BILLING_RESPONSE_RESULT_OK                 =  0;
	public static int BILLING_RESPONSE_RESULT_USER_CANCELED      =  1;
	public static int BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE=  3;
	public static int BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE   =  4;
	public static int BILLING_RESPONSE_RESULT_DEVELOPER_ERROR    =  5;
	public static int BILLING_RESPONSE_RESULT_ERROR              =  6;
	public static int BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED =  7;
	public static int BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED     =  8;
	
	public static int IABHELPER_ERROR_BASE               = -1000;
	public static int IABHELPER_REMOTE_EXCEPTION         = -1001;
	public static int IABHELPER_BAD_RESPONSE             = -1002;
	public static int IABHELPER_VERIFICATION_FAILED      = -1003;
	public static int IABHELPER_SEND_INTENT_FAILED       = -1004;
	public static int IABHELPER_USER_CANCELLED           = -1005;
	public static int IABHELPER_UNKNOWN_PURCHASE_RESPONSE= -1006;
	public static int IABHELPER_MISSING_TOKEN            = -1007;
	public static int IABHELPER_UNKNOWN_ERROR            = -1008;
	public static int IABHELPER_SUBSCRIPTIONS_NOT_AVAILABLE = -1009;
	public static int IABHELPER_INVALID_CONSUMPTION      = -1010;
	public static int IABHELPER_ERROR_RECOVERY_PURCHASE	 = -1011; // 미발급건 처리 안함
	
	public static string RESPONSE_CODE                    = "RESPONSE_CODE";
	public static string RESPONSE_GET_SKU_DETAILS_LIST    = "DETAILS_LIST";
	public static string RESPONSE_BUY_INTENT              = "BUY_INTENT";
	public static string RESPONSE_INAPP_PURCHASE_DATA     = "INAPP_PURCHASE_DATA";
	public static string RESPONSE_INAPP_SIGNATURE         = "INAPP_DATA_SIGNATURE";
	public static string RESPONSE_INAPP_ITEM_LIST         = "INAPP_PURCHASE_ITEM_LIST";
	public static string RESPONSE_INAPP_PURCHASE_DATA_LIST= "INAPP_PURCHASE_DATA_LIST";
	public static string RESPONSE_INAPP_SIGNATURE_LIST    = "INAPP_DATA_SIGNATURE_LIST";
	public static string INAPP_CONTINUATION_TOKEN         = "INAPP_CONTINUATION_TOKEN";

	/// <summary>
	/// Each delegate starts as a no-op because the handlers below invoke them directly; assigning
	/// null would throw on the next callback.
	/// </summary>
	public Action<string> OnPurchaseStart   = (_) => { };
	public Action<int>    OnSetupFinished   = (_) => { };
	public Action<int>    OnError           = (_) => { };
	public Action<string> OnPurchaseFinished= (_) => { };
	public Action<string> OnMessage         = (_) => { };
	public Action<string> OnRecivedSKUPrice = (_) => { };
	public Action<string> OnRecoveryPurchaseStart = (_) => { };

	public Action OnInitializedEndSetup = () => { };

	private AndroidJavaClass  unityJavaActClass;
	private AndroidJavaObject unityJavaObject;
	private AndroidJavaObject velrovoGoogleJavaObject;
	private string[] skuCodes;
	
	public Dictionary<string, string> itemPrices = new Dictionary<string, string>();

	/// <summary>
	/// The activity is looked up and given the listener name only on the first call, and later
	/// calls reuse the cached object.
	/// </summary>
	AndroidJavaObject GetVelrovoGoogleJavaObject()
	{
		if (velrovoGoogleJavaObject == null)
		{
			unityJavaActClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			velrovoGoogleJavaObject = unityJavaActClass.GetStatic<AndroidJavaObject> ("currentActivity");
			velrovoGoogleJavaObject.Call("SetEventListenerObjectName", gameObject.name);
		}
		
		return velrovoGoogleJavaObject;
	}
	
	void Awake()
	{
		// Attaches this thread to the Java VM so the later AndroidJavaObject calls can run.
		AndroidJNI.AttachCurrentThread();
	}
	
	public void Initialize(int gameID, bool isFreeGame, bool isDebugMode, string itemCodes, bool isUseVerifySvr)
	{
		// Split keeps the order of the list, and onRecivedSKUPrice depends on it: the i-th price
		// segment belongs to the i-th code.
		skuCodes = itemCodes.Split(new char[]{','});
		GetVelrovoGoogleJavaObject().Call("Initilaize", gameID.ToString(), isFreeGame, isDebugMode, itemCodes, isUseVerifySvr);
	}

	public void CheckRecoveryPurchase()
	{
		GetVelrovoGoogleJavaObject().Call("CheckRecoveryPurchase");
	}
	
	public void PurchaseItem(string itemCode)
	{
		GetVelrovoGoogleJavaObject().Call("PurchaseItem", itemCode);
	}

	public void RequestItemPrice()
	{
		GetVelrovoGoogleJavaObject().Call("RequestSKUPrices");
	}

    void onRecoveryPurchaseStart(string itemCode)
    {
    	OnRecoveryPurchaseStart(itemCode);
    }

	void onSetupFinished(string resultCode)
	{
		// int.Parse throws FormatException if the message is not a whole number.
		OnSetupFinished(int.Parse(resultCode));
	}
	
	void onRecivedSKUPrice(string skuPricese)
	{
		// Segments are separated by '@'. For example, "₩2,000@₩5,000" stores "₩2,000" under
		// skuCodes[0] and "₩5,000" under skuCodes[1]. Fewer segments than codes raise
		// IndexOutOfRangeException.
		string[] prices = skuPricese.Split(new char[]{'@'});

		if (skuPricese != "Error")
		{
		    for (int i = 0; i < skuCodes.Length; i++)
			{
		    	// Adding or overwriting keeps a repeated price request from throwing on keys that
		    	// already exist.
		    	if (!itemPrices.ContainsKey(skuCodes[i]))
				{
					itemPrices.Add(skuCodes[i], prices[i]);
				}
				else
				{
		    		itemPrices[skuCodes[i]] = prices[i];
				}
		    }
		    	
		}
		
		// Raised even for "Error"; listeners then see itemPrices unchanged from any earlier
		// successful request.
		OnRecivedSKUPrice(skuPricese);
	}
	
	void onPurchaseStart(string itemCode)
	{
		OnPurchaseStart(itemCode);
	}
	
	void onError(string errorCode)
	{
		OnError(int.Parse(errorCode));
	}
	
	void onPurchaseFinished(string skuID)
	{
		OnPurchaseFinished(skuID);
	}
	
	void onMessage(string messageWhat)
	{
		OnMessage(messageWhat);
	}
}
