/*
 * Drives in-app purchases through the VelrovoGoogleIAB singleton. OnEnable points the plugin's
 * callbacks at this class's handlers, and OnDisable swaps them for no-ops. Initialize sends the
 * fixed SKU list. onSetupFinished asks for prices only when setup succeeds and the network is up.
 * onRecivedSKUPrice then sets ConnectStatus and fills InAppProductList. BuyInAppProduct and
 * CheckRecoveryPurchase act only while Connected and store one-shot callbacks, which
 * onPurchaseFinished and onError invoke and then clear.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// Price holds only the digits of the store's localized price text, while LocalizedPrice keeps that
/// text unchanged for display.
/// </summary>
public struct InAppProduct
{
	public InAppProduct(string _Id, float _price, string localizedPrice, string displayName)
	{
		Id = _Id;
		Price = _price;
		LocalizedPrice = localizedPrice;
		DisplayName = displayName;
	}

	public string Id { get; private set; }
	public float Price { get; private set; }
	public string LocalizedPrice { get; private set; }
	public string DisplayName { get; private set; }
	
};

public class InAppPurchaseManager : MonoBehaviour
{
	public enum ConnectState
	{
		Unknown = 0,
		Connected,
		Failed
	}

	/// <summary>
	/// Stays Unknown while setup runs and becomes Connected once prices arrive. It becomes Failed
	/// on a setup error, no network, an empty price list, or any error other than a user cancel.
	/// </summary>
	public ConnectState ConnectStatus { get; private set; }
	public bool IsConnected { get { return ConnectStatus == ConnectState.Connected; } }
	public Dictionary<string, InAppProduct> InAppProductList { get; private set; }

	/// <summary>
	/// One-shot callbacks, set to null after use so a later plugin event cannot fire a stale
	/// caller's handler.
	/// </summary>
	Action<bool> cbOnBuySuccess;
	Action cbOnIapCancel;
	Action<string> cbOnRecoveryIAPProduct;

	/// <summary>
	/// Blocks overlapping CheckRecoveryPurchase calls until a recovery result arrives.
	/// </summary>
	bool isRecoveryStart = false;
	VelrovoGoogleIAB velrovoIAB;
	/// <summary>
	/// Lets onRecoveryPurchaseStart act on only the first notice of each recovery check.
	/// </summary>
	bool isCallRecoveryStart = false;

	int velrovoGameID = 1279;

	void OnEnable()
	{
		velrovoIAB = VelrovoGoogleIAB.Instance;

		velrovoIAB.OnSetupFinished    = onSetupFinished;
		velrovoIAB.OnPurchaseStart    = onPurchaseStart;
		velrovoIAB.OnError            = onError;
		velrovoIAB.OnPurchaseFinished = onPurchaseFinished;
		velrovoIAB.OnMessage          = onMessage;
		velrovoIAB.OnRecivedSKUPrice  = onRecivedSKUPrice;
		velrovoIAB.OnRecoveryPurchaseStart = onRecoveryPurchaseStart;
	}

	void OnDisable()
	{
		// Empty lambdas are used instead of null because VelrovoGoogleIAB invokes these delegates
		// without a null check.
		velrovoIAB.OnSetupFinished    = (_) => { };
		velrovoIAB.OnPurchaseStart    = (_) => { };
		velrovoIAB.OnError            = (_) => { };
		velrovoIAB.OnPurchaseFinished = (_) => { };
		velrovoIAB.OnMessage          = (_) => { };
		velrovoIAB.OnRecivedSKUPrice  = (_) => { };
		velrovoIAB.OnRecoveryPurchaseStart = (_) => { };
	}

	public void Initialize()
	{
		//이미 성공적으로 연결해서 목록을 받았다면
		if (ConnectStatus == ConnectState.Connected) { return; }
		// Clearing matters on a retry: Dictionary.Add in onRecivedSKUPrice throws if a product
		// from an earlier load is still present.
		if (InAppProductList == null) { InAppProductList = new Dictionary<string, InAppProduct>(); }
		else { InAppProductList.Clear(); }

		// A previous Failed becomes Unknown here, so callers can tell a new attempt is pending.
		ConnectStatus = ConnectState.Unknown;

		//문자열로 쉼표(,)로 구분하여 상품 ID 리스트 생성
		string storeIDList = "com.wzc.price2000,com.wzc.price5000,com.wzc.price10000,com.wzc.price30000,com.wzc.price50000,com.wzc.price100000";
		
		// Matches VelrovoGoogleIAB.Initialize(gameID, isFreeGame: true, isDebugMode: false,
		// itemCodes, isUseVerifySvr: true). The plugin splits this string, and its order decides
		// which price belongs to which SKU.
		velrovoIAB.Initialize(velrovoGameID, true, false, storeIDList, true);
	}

	void onSetupFinished(int resultCode)
	{
		//초기화 성공 여부에 대한 콜백

		if (VelrovoGoogleIAB.BILLING_RESPONSE_RESULT_OK != resultCode)
		{
			ConnectStatus = ConnectState.Failed;
		}
		else
		{
			if (!PhoneInfo.IsEnableNetwork)
			{
				ConnectStatus = ConnectState.Failed;
			}
			else
			{
				velrovoIAB.RequestItemPrice();
			}
		}
	}

	void onRecivedSKUPrice(string skuPricese)
	{
		// SKU에 대한 가격 요청에 대한 콜백
		ConnectStatus = ConnectState.Connected;

		// itemPrices is filled only when the plugin's price string is not "Error", so an empty
		// dictionary marks a failed request. Connected, set just above, is turned back to Failed
		// here.
		if (velrovoIAB.itemPrices != null && velrovoIAB.itemPrices.Count > 0)
		{
			foreach (var eachItem in velrovoIAB.itemPrices)
			{
				// \D strips every non-digit, so "₩5,000" becomes "5000" and Price is 5000. A
				// decimal price such as "$4.99" becomes 499. Text with no digits leaves an empty
				// string, which Convert.ToSingle rejects with a FormatException.
				string stringResult = Regex.Replace(eachItem.Value, @"\D", string.Empty);
				float num = Convert.ToSingle(stringResult);
				InAppProduct item_product = new InAppProduct(eachItem.Key, num, eachItem.Value, GetProductDisplayName(eachItem.Key));
				
				InAppProductList.Add(eachItem.Key, item_product);
			}
		}
		
		else {
			ConnectStatus = ConnectState.Failed;
		}
	}

	void onPurchaseStart(string itemCode)
	{
		//상품 구매화면 진입시점에 대한 콜백 - 특별히 처리할 필요 없음
	}

	void onRecoveryPurchaseStart(string recoveryData)
	{
		//서버에 저장된 오래된 버전의 미지급건을 복구하기 위한 부분입니다.(사용자가 이부분에 관여 할 필요는 없습니다.)

		if (isCallRecoveryStart) { return; }

		// A non-empty recoveryData leaves this flag set and the callback pending until
		// onPurchaseFinished delivers the recovered SKU.
		isCallRecoveryStart = true;

		// Empty data means nothing to recover. The caller gets string.Empty and both flags reset,
		// so a later check can run.
		if (recoveryData.Length == 0)
		{
			if(cbOnRecoveryIAPProduct != null)
			{
				cbOnRecoveryIAPProduct(string.Empty);
				cbOnRecoveryIAPProduct = null;
				isRecoveryStart = false;
				isCallRecoveryStart = false;
			}
			return;
		}
	}

	/// <summary>
	/// A pending recovery callback takes precedence: the finished SKU goes to it, and
	/// cbOnBuySuccess is left untouched for this event.
	/// </summary>
	void onPurchaseFinished(string skuID)
	{
		//구매 성공 케이스
		if(cbOnRecoveryIAPProduct != null)
		{
			cbOnRecoveryIAPProduct(skuID);
			cbOnRecoveryIAPProduct = null;
			isRecoveryStart = false;
			isCallRecoveryStart = false;
			App.Instance.AdbricksMgr.AdbricksPurchase(skuID);
		}
		else
		{
			if (cbOnBuySuccess != null)
			{
				cbOnBuySuccess(true);
				cbOnBuySuccess = null;
				cbOnIapCancel = null;
				isRecoveryStart = false;
				App.Instance.AdbricksMgr.AdbricksPurchase(skuID);
			}
		}
	}

	void onMessage(string messageWhat)
	{
		//기타 메시지 전송에 대한 콜백 - 특별히 처리할 필요 없음
	}

	void onError(int errorCode)
	{
		//각종 에러 발생시 콜백 - 참고로 에러 코드는 (오류번호는 velrovoGoogleIAB 파일 참고)
		if (errorCode == VelrovoGoogleIAB.IABHELPER_USER_CANCELLED)
		{
			// A user cancel leaves ConnectStatus as it was and runs only the cancel callback, so
			// the store stays usable.
			if (cbOnIapCancel != null)
			{
				cbOnIapCancel();
				cbOnBuySuccess = null;
				cbOnIapCancel = null;
			}
			return;
		}

		// After this, BuyInAppProduct and CheckRecoveryPurchase do nothing until Initialize runs
		// again. Initialize does proceed, because the status is no longer Connected.
		ConnectStatus = ConnectState.Failed;

		if (cbOnBuySuccess != null)
		{
			cbOnBuySuccess(false);
			cbOnBuySuccess = null;
			cbOnIapCancel = null;
		}
	}

	public void CheckRecoveryPurchase(Action<string> onRecoveryIAPProduct)
	{
		if (ConnectStatus != ConnectState.Connected) { return; }

		if (isRecoveryStart) { return; }

		//재부팅 시 호출하여 서버에 저장된 오래된 이전 버전의 미지급 건을 복구 함(해당 사항이 없는경우 콜백 호출하여 성공 여부 반환)
		cbOnRecoveryIAPProduct = onRecoveryIAPProduct;

		isRecoveryStart = true;
		// Re-arms onRecoveryPurchaseStart so it handles the first notice of this new check.
		isCallRecoveryStart = false;
		velrovoIAB.CheckRecoveryPurchase();
	}

	public void BuyInAppProduct(string productID, Action<bool> onBuySuccess, Action onIAPCancel = null)
	{
		//아직 연결이 완료 되지 않았거나, 알 수 없는 어떤 실패가 있었으면 
		if (ConnectStatus != ConnectState.Connected)
		{
			// Returns without invoking either callback, so the caller is not told the purchase was
			// skipped. IsConnected shows this beforehand.
			return;
		}

		// A new purchase replaces any callbacks still pending from an earlier one.
		cbOnIapCancel = onIAPCancel;
		cbOnBuySuccess = onBuySuccess;
		velrovoIAB.PurchaseItem(productID);
	}

	public string GetProductDisplayName(string productID)
	{
		// An ID outside the six known products yields string.Empty.
		string productName = string.Empty;

		switch(productID)
		{
			case "com.wzc.price2000": productName = "캔디구매-2000원"; break;
			case "com.wzc.price5000": productName = "캔디구매-5000원"; break;
			case "com.wzc.price10000": productName = "캔디구매-10000원"; break;
			case "com.wzc.price30000": productName = "캔디구매-30000원"; break;
			case "com.wzc.price50000": productName = "캔디구매-50000원"; break;
			case "com.wzc.price100000": productName = "캔디구매-100000원"; break;
		}

		return productName;
	}
}
