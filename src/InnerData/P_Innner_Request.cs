/*
 * Carries the caller's trade request after General round-trips it through JSON, and the
 * JsonProperty names are the keys that conversion matches on. TradeType picks the operation.
 * MakeRequest then reads a different subset of fields for each type to fill the provider request.
 * The whole object is also handed on to the business and database layers.
 */
using Newtonsoft.Json;

namespace RalroTor.InnerData
{
    /// <summary>
    /// 共用的请求参数, 最小集
    /// </summary>
    public class P_Innner_Request
    {
        /// <summary>
        /// General fills this with "12" when the caller leaves it null or empty.
        /// </summary>
        private string interfaceId;
        [JsonProperty(PropertyName = "interfaceId")]
        public string InterfaceId
        {
            get { return interfaceId; }
            set { interfaceId = value; }
        }
        /// <summary>
        /// Compared case-sensitively with the CommonData constants, so SALEQUERY and REFUNDQUERY
        /// are also accepted and any other value is refused by General.
        /// </summary>
        private string tradeType;//交易类型：SALE,CANCEL,REFUND
        [JsonProperty(PropertyName = "tradeType")]
        public string TradeType
        {
            get { return tradeType; }
            set { tradeType = value; }
        }
               
        private string sktno;
        [JsonProperty(PropertyName = "sktno")]
        public string Sktno
        {
            get { return sktno; }
            set { sktno = value; }
        }
        private string jlbh;
        [JsonProperty(PropertyName = "jlbh")]
        public string Jlbh
        {
            get { return jlbh; }
            set { jlbh = value; }
        }
        private string operator1;
        [JsonProperty(PropertyName = "operator1")]
        public string Operator1
        {
            get { return operator1; }
            set { operator1 = value; }
        }
        private string orderNo;
        [JsonProperty(PropertyName = "orderNo")]
        public string OrderNo
        {
            get { return orderNo; }
            set { orderNo = value; }
        }
        /// <summary>
        /// Used as the merchant order id for SALE and SALEQUERY, but as the refund request id for
        /// REFUND and REFUNDQUERY; it is echoed back as OutTradeNo on success.
        /// </summary>
        private string outTradeNo;
        [JsonProperty(PropertyName = "outTradeNo")]
        public string OutTradeNo
        {
            get { return outTradeNo; }
            set { outTradeNo = value; }
        }
        /// <summary>
        /// Sent as the original order id only for SALEQUERY.
        /// </summary>
        private string transactionId;
        [JsonProperty(PropertyName = "transactionId")]
        public string TransactionId
        {
            get { return transactionId; }
            set { transactionId = value; }
        }
        private string refundNo;
        [JsonProperty(PropertyName = "refundNo")]
        public string RefundNo
        {
            get { return refundNo; }
            set { refundNo = value; }
        }
        private string outTradeNo_Old;//原交易的外部订单号
        [JsonProperty(PropertyName = "outTradeNo_Old")]
        public string OutTradeNo_Old
        {
            get { return outTradeNo_Old; }
            set { outTradeNo_Old = value; }
        }
        /// <summary>
        /// Together with OutTradeNo_Old, this identifies the original trade for CANCEL, REFUND and
        /// REFUNDQUERY, and both are copied back into a successful response.
        /// </summary>
        private string transactionId_Old;//原交易的交易号
        [JsonProperty(PropertyName = "transactionId_Old")]
        public string TransactionId_Old
        {
            get { return transactionId_Old; }
            set { transactionId_Old = value; }
        }
        private string channelTradeNo;
        [JsonProperty(PropertyName = "channelTradeNo")]
        public string ChannelTradeNo
        {
            get { return channelTradeNo; }
            set { channelTradeNo = value; }
        }
        /// <summary>
        /// TotalFee must parse as an int for SALE and REFUND, otherwise the request is refused.
        /// </summary>
        private string totalFee;
        [JsonProperty(PropertyName = "totalFee")]
        public string TotalFee
        {
            get { return totalFee; }
            set { totalFee = value; }
        }
        /// <summary>
        /// Becomes the scanned payCode of a SALE request.
        /// </summary>
        private string buyerCode;
        [JsonProperty(PropertyName = "buyerCode")]
        public string BuyerCode
        {
            get { return buyerCode; }
            set { buyerCode = value; }
        }
        /// <summary>
        /// For SALE, a non-empty value is parsed as a JSON array of GoodsAttach items, while empty
        /// or null means no goods list is sent.
        /// </summary>
        private string attach;
        [JsonProperty(PropertyName = "attach")]
        public string Attach
        {
            get { return attach; }
            set { attach = value; }
        }

        private string storeId;//门店ID
        [JsonProperty(PropertyName = "storeId")]
        public string StoreId
        {
            get { return storeId; }
            set { storeId = value; }
        }

        private string skfs;
        [JsonProperty(PropertyName = "skfs")]
        public string Skfs
        {
            get { return skfs; }
            set { skfs = value; }
        }
        private string skfsType;
        [JsonProperty(PropertyName = "skfsType")]
        public string SkfsType
        {
            get { return skfsType; }
            set { skfsType = value; }
        }
    }
}
