/*
 * Handles Google Play in-app purchases and reports each unconsumed purchase to a billing web page
 * for crediting, consuming it on Google Play only when that page accepts it. Start subscribes to
 * the GoogleIABManager events and initialises billing. The inventory query and purchase callbacks
 * fill mPurchases, the queue of purchases not yet consumed. ReSendCode and purchaseSucceededEvent
 * sign a purchase and post it through the Poster coroutine, whose numeric reply decides whether to
 * consume, retry or stop. A consume callback then drops the head of the queue, and a loading
 * indicator is shown while requests are pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using UnityEngine;
using static WL;

/// <summary>
/// 以儲值流水號查詢的定義
/// </summary>
public struct TBuyCode
{
    /// <summary>
    /// Holds the code string given to the constructor.
    /// </summary>
    public String Code;
    public TBuyCode(String iCode)
    {
        Code = iCode;
    }
} 


/// <summary>
/// Placed on a GameObject. Start stores it in the static Instance, so the last one started is the
/// one other code reaches.
/// </summary>
public class GStoreKitManager : MonoBehaviour
{         
    private const string mPath = "BuyCode.txt";

	private Boolean mIsBillingSupport;
    /// <summary>
    /// Counts ReSendCode calls. After three sends the next call resets it to 0 and stops.
    /// </summary>
    private int mCount = 0;
    private string mWWWStr;
    public List<GoogleSkuInfo> Products = new List<GoogleSkuInfo>();
    /// <summary>
    /// Queue of unconsumed purchases. ReSendCode always sends index 0, and
    /// consumePurchaseSucceededEvent removes only index 0.
    /// </summary>
    private List<GooglePurchase> mPurchases = new List<GooglePurchase>();
    /// <summary>
    /// Defaults used until SetGooglePlayUseData replaces them. They feed both the post body and the
    /// hash.
    /// </summary>
    private string TextField_uid = "10000";
    private string TextField_serverno = "15";
    private string TextField_flow = "01";
    private string TextField_Log = "Log Start\n";
    private string iOS_BuyPid = "iOS_BuyPid";

    public static GStoreKitManager Instance = null;
    void Start()
    {
        Instance = this;
        try
        {
            // Handlers are attached before GoogleIAB.init so that callbacks raised by
            // initialisation reach them.
            GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
            GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
            GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
            GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
            GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
            GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
            GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
            GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
            GoogleIAB.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
            // Queries only if billingSupportedEvent has already set mIsBillingSupport; otherwise
            // this call only logs.
            RequstPuductList();            
        }
        catch (Exception iEx)
        {
            WL.DebugLog.AddErrLog(this, iEx);
        }        
	}

    /// <summary>
    /// 跟伺服端要商品列表
    /// 每次開啟都先清空 以免已有訂單鎖死
    /// </summary>
    public void RequstPuductList()
    {
        // Both lists are emptied first, so a new inventory result replaces the old one rather than
        // adding to it.
        mPurchases.Clear();
        Products.Clear();
        if (mIsBillingSupport)
        {            
            GoogleIAB.queryInventory(GDefine.ProductID);
        }
        else
        {
            WL.DebugLog.AddLog("IsBillingSupport: " + mIsBillingSupport);
        }
    }

    /// <summary>
    /// 購買
    /// </summary>
    public void Buy(string pid)
    {
        // While any purchase is still queued, the requested pid is ignored and the queued order is
        // sent again instead.
        if (mPurchases.Count > 0)
        {
            #region 如果現在有訂單存在 就對訂單發送
            ReSendCode();
            #endregion
        }
        else
        {
            GoogleIAB.purchaseProduct(pid);
            // Paired with a NeedShowLoadRemove in the purchase, billing or Poster callbacks.
            WL.GameManager.NowLoadingPicMgr.NeedShowLoadAdd(this);
        }
    }

    /// <summary>
    /// 當BillingSupport存在
    /// </summary>
    public void billingSupportedEvent()
    {
        mIsBillingSupport = true;
    }

    /// <summary>
    /// 當BillingSupport不存在
    /// </summary>
    public void billingNotSupportedEvent( string error )
    {
        WL.GameManager.NowLoadingPicMgr.NeedShowLoadRemove( this );
        WL.DebugLog.Log( "billingNotSupportedEvent: " + error );
        mIsBillingSupport = false;
    }

    /// <summary>
    /// 購買列表回來了
    /// 收到的商品列表 必需要以上架的商品列表比對一次 有對到的才顯示
    /// </summary>
    public void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
             if (purchases.Count > 0)
             {
                 foreach (GooglePurchase purchase in purchases)
                 {
                    WL.DebugLog.Log("UnConsume: " + purchase.productId);
                     // Adds only purchases the list does not already contain, using
                     // GooglePurchase's own equality.
                     if (mPurchases.Contains(purchase) == false)
                     {
                         mPurchases.Add(purchase);
                     }
                 }
             }
             WL.DebugLog.Log("PurchasesCount: " + mPurchases.Count);   
             // After this line mPurchases is the list object returned by the query itself, holding
             // exactly the unconsumed purchases it reported.
             mPurchases = purchases;
             #region 比對一次列表

             // Products keeps the order of GDefine.ProductID and holds only IDs that the store
             // also returned. The break takes the first matching sku. It relies on
             // RequstPuductList having cleared Products.
             for (int i = 0; i < GDefine.ProductID.Length; i++)
             {
                 #region 比對
                 for (int j = 0; j < skus.Count; j++)
                 {
                     if (GDefine.ProductID[i] == skus[j].productId)
                     {
                         Products.Add(skus[j]);
                         break;
                     }
                 }
                 #endregion
             }
                 #endregion 
         
             #region  有可能為登入後 列表回來了 有未處理的訂單
                 WL.GameManager.NowLoadingPicMgr.NeedShowLoadRemove(this);
                 // Any unconsumed purchase found at query time is sent to billing right away.
                 ReSendCode();
                 #endregion
    }

    /// <summary>
    /// 購買列表失敗
    /// </summary>
    public void queryInventoryFailedEvent(string error)
    {
        WL.DebugLog.Log("queryInventoryFailedEvent: " + error);
        WL.GameManager.NowLoadingPicMgr.NeedShowLoadRemove(this);
    }

    /// <summary>
    /// 再次傳送code
    /// </summary>
    public void ReSendCode()
    {
        WL.DebugLog.AddLog("ReSendCount: " + mCount);
         // Trace: calls with mCount at 0, 1 and 2 each increment it and send. The fourth call sees
         // 3, resets it to 0, hides the loader and returns without sending. Only reply codes 1 and
         // other unknown codes, or this branch, reset the counter.
         if (mCount > 2)
         {
             mCount = 0;
             WL.GameManager.NowLoadingPicMgr.NeedShowLoadRemove( this );
             return;
         }
         mCount++;
        WL.DebugLog.Log("PurchasesCount: " + mPurchases.Count);   
        if( mPurchases.Count > 0 )
        {
            WL.GameManager.NowLoadingPicMgr.NeedShowLoadAdd( this );
                   
                         string uid = TextField_uid;
                         string serverno = TextField_serverno;
                         string flow = TextField_flow;
                         string signature = mPurchases[0].signature;
                         string message = mPurchases[0].originalJson;
                         string key = "YOUR_HASH_KEY";
                         // The MD5 covers uid, serverno, flow, the raw signature and the key,
                         // concatenated in that order. It is lowercased before posting.
                         string hash = TMD5.ToMD5( uid + serverno + flow + signature + key);

             #region 除錯
             WL.DebugLog.Log("uid:" + uid);
             WL.DebugLog.Log("serverno:" + serverno);
             WL.DebugLog.Log("flow:" + flow);
             WL.DebugLog.Log("signature:" + signature);
             WL.DebugLog.Log("hash:" + hash);
             #endregion                
             CoroutineManager.StartCoroutineEx(Poster("http://billing.example/googleaddpoint.aspx",
                                             "uid=" + uid +
                                             "&serverno=" + serverno +
                                             "&flow=" + flow +
                                             "&signature=" + signature.Replace("+", "_") +
                                             "&message=" + message +
                                             "&hash=" + hash.ToLower(),
                                             mPurchases[0]));             
        }
    }


    #region googleplay的方法
    /// <summary>
    /// 下單訊息
    /// </summary>
    public void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
    {
        WL.DebugLog.Log("purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);
    }

    /// <summary>
    /// 下單訂單回來了
    /// </summary>
    public void purchaseSucceededEvent(GooglePurchase purchase)
    {
        WL.DebugLog.Log("purchaseSucceededEvent");
        // Unlike ReSendCode, this posts the purchase passed in, which need not be the head of
        // mPurchases.
        if (mPurchases.Contains(purchase) == false)
        {
            mPurchases.Add(purchase);
        }
        WL.DebugLog.Log("PurchasesCount: " + mPurchases.Count);
        string uid = TextField_uid;
        string serverno = TextField_serverno;
        string flow = TextField_flow;
        string signature = purchase.signature;
        string message = purchase.originalJson;
        string key = "YOUR_HASH_KEY";
        string hash = TMD5.ToMD5( uid + serverno + flow + signature + key );
        #region 除錯
        WL.DebugLog.Log("uid:" + uid);
        WL.DebugLog.Log("serverno:" + serverno);
        WL.DebugLog.Log("flow:" + flow);
        WL.DebugLog.Log("signature:" + signature);
        WL.DebugLog.Log("hash:" + hash);
        #endregion
        // Does not go through ReSendCode, so this first post does not increment mCount.
        CoroutineManager.StartCoroutineEx(Poster("http://billing.example/googleaddpoint.aspx",
                                            "uid=" + uid +
                                            "&serverno=" + serverno +
                                            "&flow=" + flow +
                                            "&signature=" + signature.Replace("+", "_") +
                                            "&message=" + message +
                                            "&hash=" + hash.ToLower(),
                                            purchase));
    }

    /// <summary>
    /// 下訂單錯誤回來了
    /// </summary>
    public void purchaseFailedEvent(string error)
    {
        WL.DebugLog.Log("purchaseFailedEvent: " + error);
        WL.GameManager.NowLoadingPicMgr.NeedShowLoadRemove(this);
    }

    /// <summary>
    /// 連線回Billing有回結果
    /// </summary>
    public IEnumerator Poster(string strUrl, string strParm, GooglePurchase purchase)
    {
        WL.DebugLog.Log("Post: " + strUrl);
        // Supplying a body makes WWW send a POST. The parameters are encoded with the platform
        // default encoding.
        WWW aWWW = new WWW(strUrl, System.Text.Encoding.Default.GetBytes( strParm ));
        WL.DebugLog.Log("**TEST**" + System.Text.Encoding.Default.GetBytes( strParm ));

        TextField_Log += "****" + strParm + "\n";
        yield return aWWW;
        // Hides the loader before handling the reply. Any retry started below shows it again.
        WL.GameManager.NowLoadingPicMgr.NeedShowLoadRemove(this);
        if ( !string.IsNullOrEmpty( aWWW.error ) )
        {
            // A network error counts as one retry attempt through ReSendCode.
            ReSendCode();
            if (aWWW.error.Equals(string.Empty) == false)
             {
                 WL.DebugLog.Log("error" + aWWW.error);
             }
        }
        else
        {
            // The empty check runs first, so Substring never sees an empty string. A reply
            // starting with '<' is treated as a markup page rather than a result code.
            if (aWWW.text == string.Empty || aWWW.text.Substring(0, 1) == "<")
            {//2014/05/23 因為 Apache預設訂價破壞xml格式 刪除角括號類似xml格式只會抓到傳入是xml
                WL.DebugLog.Log("訊息是空的");
            }
            else
            {
                try
                {
                    mWWWStr = aWWW.text;
                    // The reply must be a bare integer result code.
                    int aKind = Int32.Parse(mWWWStr);
                    switch (aKind)
                    {
                        case 0:
                            {
                                WL.DebugLog.AddLog("0:Money回應購買成功");
                                TextField_Log += "0: Money回應購買成功\n";
                                // Code 0 credits the purchase. Consuming it raises
                                // consumePurchaseSucceededEvent, which removes the queue head if
                                // the product IDs match.
                                GoogleIAB.consumeProduct(purchase.productId);
                                WL.DebugLog.AddLog("ConsumeProduct: " + purchase.productId);
                                TextField_Log += "ConsumeProduct: " + purchase.productId + "\n";
                            }
                            break;

                        case 1:
                            WL.DebugLog.AddLog("1: 購買資料有誤");
                            TextField_Log += "1: 購買資料有誤\n";
                            mCount = 0;
                            break;

                        case 2:
                            WL.DebugLog.AddLog("2: 此訂單已存在");
                            TextField_Log += "2: 此訂單已存在\n";
                            // Code 2 is also consumed, so an order billing already holds leaves
                            // the queue.
                            GoogleIAB.consumeProduct(purchase.productId);
                            WL.DebugLog.AddLog("ConsumeProduct: " + purchase.productId);
                            TextField_Log += "ConsumeProduct: " + purchase.productId + "\n";
                            break;

                        case 3:
                            WL.DebugLog.AddLog("3: 伺服器維護中");
                            TextField_Log += "3: 伺服器維護中\n";
                            // Codes 3 and 4 retry through ReSendCode, bounded by mCount.
                            ReSendCode();
                            break;

                        case 4:
                            WL.DebugLog.AddLog("4: 儲值失敗");
                            TextField_Log += "4: 儲值失敗\n";
                            ReSendCode();
                            break;

                        default:
                            WL.DebugLog.Log(aKind);
                            TextField_Log += aKind + "://7有參數為空值//8雜湊比對錯誤//9參數錯誤";
                            mCount = 0;
                            break;
                    }
                }
                catch (IOException e)
                {
                    WL.DebugLog.Log("Exception");
                    if (e.Source != null)
                    {
                        WL.DebugLog.Log(e.Source);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 請消耗品消耗回來了
    /// </summary>
    public void consumePurchaseSucceededEvent(GooglePurchase purchase)
    {
        WL.DebugLog.Log("consumePurchaseSucceededEvent");
        // Removes only the head, and only when its product ID matches, because that is the
        // purchase ReSendCode sent. A consumed purchase that sits elsewhere in the queue stays
        // there.
        if (mPurchases.Count > 0 && mPurchases[0].productId == purchase.productId)
        {
            mPurchases.RemoveAt(0);
        }
        WL.DebugLog.Log("PurchasesCount: " + mPurchases.Count);
    }

    /// <summary>
    /// 請消耗品消耗錯誤回來了
    /// </summary>
    public void consumePurchaseFailedEvent(string error)
    {
        WL.DebugLog.Log("consumePurchaseFailedEvent: " + error);
    }

    /// <summary>
    /// Example: wServerID 1503 gives serverno "15" (integer division by 100) and flow "1503". Call
    /// this before buying so that posts carry the player's values.
    /// </summary>
    public void SetGooglePlayUseData(String sPlayerAccount, UInt16 wServerID)
    {
        TextField_uid = sPlayerAccount;
        TextField_serverno = (wServerID / 100).ToString();
        TextField_flow = wServerID.ToString();        
    }
    #endregion
    #region 記得生檔方法
    /// <summary>
    /// Creates the file if it is absent, otherwise appends. Each call writes info plus a newline.
    /// </summary>
    private void CreateFile(string path, string name, string info)
    {
        StreamWriter sw;
        FileInfo t = new FileInfo(path + "/" + name);
        if (!t.Exists)
        {
            sw = t.CreateText();
        }
        else
        {
            sw = t.AppendText();
        }
        sw.WriteLine(info);
        sw.Close();
        sw.Dispose();
    }

    /// <summary>
    /// Returns string.Empty when the file is missing and null if opening throws. Otherwise it joins
    /// the lines with no separator, so "a" and "b" on two lines give "ab".
    /// </summary>
    private string LoadFile(string path, string name)
    {
        StreamReader sr = null;
        try
        {
            if (File.Exists(path + "/" + name))
            {
                sr = File.OpenText(path + "/" + name);
            }
            else
            {
                return string.Empty;
            }
        }
        catch (Exception e)
        {
            WL.DebugLog.AddErrLog( "GStoreKitManager.LoadFile:" + sr + " " + e.Source );
            return null;
        }
        string line;
        string info = string.Empty;
        while ((line = sr.ReadLine()) != null)
        {
            info += line;
        }
        sr.Close();
        sr.Dispose();
        return info;
    }

    /// <summary>
    /// Deletes the file only if it exists, so a missing file is not an error.
    /// </summary>
    private void DeleteFile(string path, string name)
    {
        if (File.Exists(path + "/" + name))
        {
            File.Delete(path + "/" + name);
        }
    }
    #endregion

}
