/*
 * Wraps Unity IAP as a store listener. On Start it registers each product in
 * PurchaseManager.BILLING_DIC and initializes purchasing; on success it keeps the controller,
 * collects IDs of products that already hold a receipt, and passes each localized price string to
 * the purchase manager. Purchasing only queues a request, and the next Update starts it through
 * PurchasingMain, which records the item in the static s_nowPurchaseItemID before asking the store
 * to buy. ProcessPurchase and OnPurchaseFailed both clear that ID, so a new purchase can begin
 * only after the current one resolves.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;

public class BillingSystem : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Item whose store purchase has started and not yet resolved. Being static, it is shared by
    /// every instance, and it is the value ProcessPurchase credits.
    /// </summary>
    public static PurchaseManager.ID_PURCHASE_ITEM s_nowPurchaseItemID = PurchaseManager.ID_PURCHASE_ITEM.NONE;
    /// <summary>
    /// Filled only in OnInitialized; GetRestoreIDList hands out this same list object, so callers
    /// see any later refill.
    /// </summary>
    List<string> m_restoreItemIDList = new List<string>();
    /// <summary>
    /// One-slot request queue, written by Purchasing and drained by Update; NONE means empty.
    /// </summary>
    PurchaseManager.ID_PURCHASE_ITEM m_purchaseDoneID = PurchaseManager.ID_PURCHASE_ITEM.NONE;

    /// <summary>
    /// IAP管理（プラグイン本体）
    /// </summary>
    IStoreController m_controller { get; set; }

    /// <summary>
    /// IAPオプション拡張
    /// </summary>
    IExtensionProvider m_extensions { get; set; }

    /// <summary>
    /// 復元に成功したアイテム取得
    /// </summary>
    /// <returns></returns>
    public List<string> GetRestoreIDList()
    {
        return m_restoreItemIDList;
    }

    private void Start()
    {
        // 課金商品の登録
        Initialize();
    }

    /// <summary>
    /// 毎フレーム呼び出し
    /// </summary>
    public void Update()
    {
        if( m_purchaseDoneID == PurchaseManager.ID_PURCHASE_ITEM.NONE )
        {
            return;
        }

        PurchasingMain( m_purchaseDoneID );

        // Cleared even when PurchasingMain refused the request, so a refused request is dropped
        // rather than retried on later frames.
        m_purchaseDoneID = PurchaseManager.ID_PURCHASE_ITEM.NONE;    // 強制初期化

    }

    /// <summary>
    /// IAP制御初期化
    /// </summary>
    private void Initialize()
    {
        // 標準モジュールインスタンス生成
        var module = StandardPurchasingModule.Instance();
        var builder = ConfigurationBuilder.Instance(module);

        foreach( var x in PurchaseManager.BILLING_DIC )
        {
            builder.AddProduct( x.Value.billingID, x.Value.productType );       // 課金商品に登録する項目を決める
            Debug.Log( "課金プロダクト登録 " + x.Value.billingID );
        }

        // プロダクトID登録後、初期化
        UnityPurchasing.Initialize( this, builder );
    }

    /// <summary>
    /// 初期化成功（Planで確認）
    /// </summary>
    public void OnInitialized( IStoreController controller, IExtensionProvider extensions )
    {
        this.m_controller = controller;
        this.m_extensions = extensions;

        // Cleared first so that a repeated initialization does not leave duplicate IDs.
        m_restoreItemIDList.Clear();


        foreach (var product in controller.products.all)
        {
            //購入済みならリストに格納
            //復元に成功したアイテムを取得
            if ( product.hasReceipt )
            {
                m_restoreItemIDList.Add( product.definition.id );
            }

            //IDから配信された通貨文字情報を取得し反映

            string itemID = product.definition.id;


            // Stays NONE when no BILLING_DIC entry has this store ID, and NONE is still passed to
            // UpdatePurhcaseText below.
            PurchaseManager.ID_PURCHASE_ITEM itemEnum = PurchaseManager.ID_PURCHASE_ITEM.NONE;
            //　プロダクトIDから配信されている通貨文字情報を格納
            foreach ( var x in PurchaseManager.BILLING_DIC )
            {
                if( itemID == x.Value.billingID)
                {
                    itemEnum = x.Key;
                    break;
                }
            }

            string naikuaku = product.metadata.localizedPriceString;

            GameCommonManager.GetInstance().m_purchaseManger.UpdatePurhcaseText( itemEnum, naikuaku );


        }

    }
    /// <summary>
    /// 初期化失敗（コンソールログのみ）
    /// </summary>
    public void OnInitializeFailed( InitializationFailureReason error )
    {
        Debug.Log( "初期化失敗 " + error );
    }

    /// <summary>
    /// 　課金処理
    /// </summary>
    /// <param name="_itemID"></param>
    public void Purchasing( PurchaseManager.ID_PURCHASE_ITEM _itemID )
    {
        if( m_purchaseDoneID != PurchaseManager.ID_PURCHASE_ITEM.NONE )
        {
            return;     // まだ購入処理が終わっていないので処理しない
        }

        m_purchaseDoneID = _itemID;     // 購入できるようになったので購入。Update内で呼んでる
    }

    private void PurchasingMain( PurchaseManager.ID_PURCHASE_ITEM _itemID )
    {

        //初期化失敗してるから課金させないモード
        if (m_controller == null)
        {
            Debug.Log( "初期化失敗しているから購入させない" );
            return;
        }

        //既に課金中だから、課金をキャンセルするor課金が終わってから購入
        if( s_nowPurchaseItemID != PurchaseManager.ID_PURCHASE_ITEM.NONE )
        {
            Debug.Log("既に購入処理中なので何もしません" + s_nowPurchaseItemID);
            return;
        }

        // Guards the dictionary indexer further down, which would throw for an unregistered key.
        if( !PurchaseManager.BILLING_DIC.ContainsKey(_itemID ) )
        {
            Debug.LogError( "購入IDの使い方が違う" + _itemID );
            return;
        }

        Debug.Log( "リアル購入実行" + _itemID );

        //購入IDをぶち込む
        s_nowPurchaseItemID = _itemID;

        //プロダクトID
        var id = PurchaseManager.BILLING_DIC[_itemID].billingID;
        // s_nowPurchaseItemID is set before this call because the store reports the outcome
        // through ProcessPurchase or OnPurchaseFailed, which read and clear it.
        var product = m_controller.products.WithID(id);            //指定購入IDでリアル購入処理
        m_controller.InitiatePurchase(product);
    }
    ///購入処理結果
    public PurchaseProcessingResult ProcessPurchase( PurchaseEventArgs e )
    {
        Debug.Log( "購入成功!" + e + string.Empty + e.purchasedProduct.transactionID );

        var product = e.purchasedProduct;
        var receipt = e.purchasedProduct.receipt;
        var metadata = product.metadata;
        var definition = product.definition;

        // Credits the item recorded when the purchase started, not one taken from e; if no
        // purchase was started here, NONE is passed.
        GameCommonManager.GetInstance().m_purchaseManger.SuccessRealMonneyPurchase( s_nowPurchaseItemID );


        //購入アイテム初期化
        s_nowPurchaseItemID = PurchaseManager.ID_PURCHASE_ITEM.NONE;


        // Complete tells Unity IAP the transaction is finished, so it will not be delivered again.
        return PurchaseProcessingResult.Complete;
    }
    ///購入失敗
    public void OnPurchaseFailed( Product i, PurchaseFailureReason p )
    {
        Debug.Log( "購入失敗 " + s_nowPurchaseItemID );

        Debug.Log( i );
        Debug.Log( p );

        s_nowPurchaseItemID = PurchaseManager.ID_PURCHASE_ITEM.NONE;

    }




}
