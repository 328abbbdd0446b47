/*
 * Declares the data types exchanged in token, pay, query, cancel and refund calls, plus the
 * settings record read from POS_INTERFACE. Every Req class except GetAccessTokenReq inherits
 * PublicDataReq and so carries terminalCode and merchantCode. Every Res class inherits
 * PublicDataRes and so carries errCode and errInfo. The classes hold only properties and no logic,
 * so their property names and types are all they define. InterfaceParam is filled by
 * PosDBProc.GetInterfaceParam and GetTokenForDB, which copy one table row into it column by
 * column.
 */
using System.Collections.Generic;

namespace RalroTor.Data
{
    /// <summary>
    /// 获取accessToken调用入参
    /// </summary>
    public class GetAccessTokenReq
    {
        /// <summary>
        /// This class does not inherit PublicDataReq, so it has no terminalCode or merchantCode.
        /// nonce, timestamp and signature are plain strings the caller must fill, because nothing
        /// here computes them.
        /// </summary>
        public string appId { get; set; }
        public string appKey { get; set; }
        public string nonce { get; set; }
        public string timestamp { get; set; }
        public string signature { get; set; }
    }

    /// <summary>
    /// 获取accessToken调用出参
    /// </summary>
    public class GetAccessTokenRes : PublicDataRes
    {
        public string accessToken { get; set; }
        /// <summary>
        /// No unit is stated for expiresIn, and GetTokenForDB does not read it; freshness there
        /// uses a fixed one-hour window from the stored write time.
        /// </summary>
        public int expiresIn { get; set; }
    }


    /// <summary>
    /// 支付调用入参
    /// </summary>
    public class TradePayReq : PublicDataReq
    {
        /// <summary>
        /// 金额，以人民币分为单位
        /// </summary>
        public int transactionAmount { get; set; }
        /// <summary>
        /// 固定值CNY
        /// </summary>
        public string transactionCurrencyCode { get; set; }
        /// <summary>
        /// 订单号
        /// </summary>
        public string merchantOrderId { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string merchantRemark { get; set; }
        /// <summary>
        /// 5-二维码、10-条码
        /// </summary>
        public string payMode { get; set; }
        /// <summary>
        /// 支付渠道
        /// </summary>
        public string payCode { get; set; }
        /// <summary>
        /// 商品列表
        /// </summary>
        public List<GoodsAttach> goods { get; set; }
        /// <summary>
        /// token
        /// </summary>
        public string accessToken { get; set; }
    }

    /// <summary>
    /// One goods line in TradePayReq.goods; quantity is a string while price and discount are ints,
    /// so callers format quantity themselves.
    /// </summary>
    public class GoodsAttach
    {
        public string goodsId { get; set; }
        public string goodsName { get; set; }
        public string quantity { get; set; }
        public int price { get; set; }
        public string goodsCategory { get; set; }
        public string body { get; set; }
        public int discount { get; set; }
    }


    /// <summary>
    /// 支付调用出参
    /// </summary>
    public class TradePayRes : PublicDataRes
    {
        /// <summary>
        /// 交易时间
        /// </summary>
        public string transactionTime { get; set; }
        /// <summary>
        /// 交易时间含年份
        /// </summary>
        public string transactionDateWithYear { get; set; }
        /// <summary>
        /// 结算日期含年份
        /// </summary>
        public string settlementDateWithYear { get; set; }
        /// <summary>
        /// 系统参考号
        /// </summary>
        public string retrievalRefNum { get; set; }
        /// <summary>
        /// 交易金额
        /// </summary>
        public int transactionAmount { get; set; }
        /// <summary>
        /// 实际交易金额
        /// </summary>
        public int amount { get; set; }
        /// <summary>
        /// 实际交易金额
        /// </summary>
        public int actualTransactionAmount { get; set; }
        /// <summary>
        /// 订单号
        /// </summary>
        public string orderId { get; set; }
        /// <summary>
        /// 营销优惠信息
        /// </summary>
        public string marketingAllianceDiscountInstruction { get; set; }
        /// <summary>
        /// 三方合作方优惠信息
        /// </summary>
        public string thirdPartyDiscountInstrution { get; set; }
        /// <summary>
        /// 第三方名称
        /// </summary>
        public string thirdPartyName { get; set; }
        /// <summary>
        /// 第三方订单号
        /// </summary>
        public string thirdPartyOrderId { get; set; }
        /// <summary>
        /// 总优惠金额
        /// </summary>
        public int totalDiscountAmount { get; set; }
    }

    /// <summary>
    /// 交易查询调用入参
    /// </summary>
    public class TradeQueryReq : PublicDataReq
    {
        /// <summary>
        /// Both order ids are plain strings and this type requires neither of them.
        /// </summary>
        public string merchantOrderId { get; set; }
        public string originalOrderId { get; set; }                    
    }
    /// <summary>
    /// 交易查询调用出参
    /// </summary>
    public class TradeQueryRes : PublicDataRes
    {
        /// <summary>
        /// These sit alongside the inherited errCode and errInfo, so one response can carry both a
        /// call-level error field and a query result field.
        /// </summary>
        public string queryResCode { get; set; }                      
        public string queryResDesc { get; set; }                      
        public string originalTransactionTime { get; set; }        
        public string originalSettlementDate { get; set; }         
        public string originalPayCode { get; set; }                     
        public string originalBatchNo { get; set; }                    
        public string originalSystemTraceNum { get; set; }          
        /// <summary>
        /// Spelled as it stands; renaming it changes the member name every user of this type refers
        /// to. The same spelling appears in TradeRefundQueryRes.
        /// </summary>
        public string origialRetrievalRefNum { get; set; }        
        public int originalTransactionAmount { get; set; }         
        public string merchantOrderId { get; set; }                    
        public string orderId { get; set; }                                   
        /// <summary>
        /// Spelling kept as it stands for the same reason; it is an int like the other amount
        /// fields in this class.
        /// </summary>
        public int refundAmonunt { get; set; }                         
        public int totalDiscountAmount { get; set; }              
        public int amount { get; set; }                                           
        public string marketingAllianceDiscountInstruction { get; set; }  
        public string thirdPartyDiscountInstrution { get; set; }   
        public string thirdPartyName { get; set; }                     
        public string thirdPartyOrderId { get; set; }             
    }


    /// <summary>
    /// 撤销调用入参
    /// </summary>
    public class TradeCancelReq : PublicDataReq
    {
        /// <summary>
        /// Holds the same two ids as TradeQueryReq but is a separate type, so changes to one do not
        /// affect the other.
        /// </summary>
        public string merchantOrderId { get; set; } 
        public string originalOrderId { get; set; }
    }

    /// <summary>
    /// 撤销调用出参
    /// </summary>
    public class TradeCancelRes : PublicDataRes
    {
        public string transactionTime { get; set; }
        public string transactionDateWithYear { get; set; }
        public string settlementDateWithYear { get; set; }
        public string retrievalRefNum { get; set; }
        public int transactionAmount { get; set; }
        public int actualTransactionAmount { get; set; }
        public string thirdPartyName { get; set; }
    }

    /// <summary>
    /// 退款调用入参
    /// </summary>
    public class TradeRefundReq : PublicDataReq
    {
        /// <summary>
        /// An int here, while the refund response reports refundInvoiceAmount as a string, so
        /// comparing the two needs a conversion.
        /// </summary>
        public int transactionAmount { get; set; }                           
        public string merchantOrderId { get; set; }                        
        public string originalOrderId { get; set; }                        
        public string merchantRemark { get; set; }                         
        /// <summary>
        /// The same property also appears on TradeRefundQueryReq, where it identifies the refund
        /// being queried.
        /// </summary>
        public string refundRequestId { get; set; }                          
    }

    /// <summary>
    /// 退款调用出参
    /// </summary>
    public class TradeRefundRes : PublicDataRes
    {
        public string transactionTime { get; set; }                            
        public string transactionDateWithYear { get; set; }       
        public string settlementDateWithYear { get; set; }        
        public string retrievalRefNum { get; set; }                        
        public string thirdPartyName { get; set; }                         
        public int transactionAmount { get; set; }                           
        /// <summary>
        /// A string, unlike transactionAmount and totalRefundPromotionAmt in the same class, which
        /// are ints.
        /// </summary>
        public string refundInvoiceAmount { get; set; }                  
        public int totalRefundPromotionAmt { get; set; }           
    }

    /// <summary>
    /// 退款查询调用入参
    /// </summary>
    public class TradeRefundQueryReq : PublicDataReq
    {
        public string merchantOrderId { get; set; }                        
        public string originalOrderId { get; set; }                        
        public string refundRequestId { get; set; }                          
    }

    /// <summary>
    /// 退款查询调用出参
    /// </summary>
    public class TradeRefundQueryRes: PublicDataRes
    {
        public string transactionTime { get; set; }                              
        public string transactionDate { get; set; }                           
        public string settlementDate { get; set; }                             
        public string retrievalRefNum { get; set; }                    
        public string queryResCode { get; set; }                      
        public string queryResDesc { get; set; }                        
        /// <summary>
        /// originalAmount is a string here, while batchNo and amount below are ints.
        /// </summary>
        public string originalAmount { get; set; }                         
        public string dealSystemTraceNum { get; set; }               
        public string dealRetrievalRefNum { get; set; }                
        public int batchNo { get; set; }                                       
        public string origialRetrievalRefNum { get; set; }       
        public string orderId { get; set; }                                   
        public string refundInvoiceAmount { get; set; }                
        public int totalRefundPromotionAmt { get; set; }         
        public int amount { get; set; }                                       
    }

    /// <summary>
    /// 公共请求参数
    /// </summary>
    public class PublicDataReq
    {
        /// <summary>
        /// Base class shared by every request type except GetAccessTokenReq; setting these once on
        /// the base keeps the two codes identical across calls.
        /// </summary>
        public string terminalCode { get; set; }
        public string merchantCode { get; set; }
    }

    /// <summary>
    /// 公共返回参数
    /// </summary>
    public class PublicDataRes
    {
        /// <summary>
        /// Both are strings, and this type defines no success value, so callers decide what errCode
        /// means.
        /// </summary>
        public string errCode { get; set; }
        public string errInfo { get; set; }
    }

    /// <summary>
    /// POS接口数据要素
    /// </summary>
    public class InterfaceParam
    {
        /// <summary>
        /// One field per column that PosDBProc selects from POS_INTERFACE, ID through VAL6, each
        /// exposed by a matching property below.
        /// </summary>
        private int id;                // 接口ID
        private string name;           // 接口名字

        private string url;            //接口URL
        private string appkey;         //appkey
        private string appsecret;      //appsecret

        /// <summary>
        /// The VAL columns are generic; their meaning comes from how PosDBProc and its callers use
        /// them, and GetTokenForDB notes that VAL4 also holds a default store number.
        /// </summary>
        private string val1;           //POS机编号
        private string val2;           //商户标识
        private string val3;           //门店号
        private string val4;           //终端号
        /// <summary>
        /// Stays null when GetTokenForDB finds the stored token older than one hour or empty.
        /// </summary>
        private string val5;           //access_token
        /// <summary>
        /// Kept as a yyyy-MM-dd HH:mm:ss string rather than a DateTime, and parsed only in
        /// GetTokenForDB.
        /// </summary>
        private string val6;           //access_token写入时间
        /// <summary>
        /// 接口ID
        /// </summary>
        public int Id
        {
            // GetInterfaceParam sets this from the parsed request id, while GetTokenForDB sets it
            // from the ID column.
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// 接口名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// 接口URL
        /// </summary>
        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        /// <summary>
        /// AppKey
        /// </summary>
        public string Appkey
        {
            get { return appkey; }
            set { appkey = value; }
        }

        /// <summary>
        /// AppSecret
        /// </summary>
        public string Appsecret
        {
            get { return appsecret; }
            set { appsecret = value; }
        }

        /// <summary>
        /// POS机编号
        /// </summary>
        public string Val1
        {
            get { return val1; }
            set { val1 = value; }
        }

        /// <summary>
        /// 商户标识
        /// </summary>
        public string Val2
        {
            get { return val2; }
            set { val2 = value; }
        }

        /// <summary>
        /// 门店号
        /// </summary>
        public string Val3
        {
            get { return val3; }
            set { val3 = value; }
        }

        /// <summary>
        /// 终端号
        /// </summary>
        public string Val4
        {
            get { return val4; }
            set { val4 = value; }
        }

        /// <summary>
        /// access_token
        /// </summary>
        public string Val5
        {
            // A null value here after GetTokenForDB returns true means no usable stored token;
            // SaveTokenForDB is the method that stores a new one.
            get { return val5; }
            set { val5 = value; }
        }

        /// <summary>
        /// access_token写入时间
        /// </summary>
        public string Val6
        {
            // Set from VAL6 by both PosDBProc readers, whether or not the token itself was kept.
            get { return val6; }
            set { val6 = value; }
        }
    }


}
