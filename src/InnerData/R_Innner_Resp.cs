/*
 * Holds the result MakeResponse builds from a provider reply, which General's callers receive as
 * resObj. ReturnCode and Status carry the outcome. On success the request's order numbers are
 * echoed alongside the amounts, times and ids copied from whichever provider reply type matches
 * the trade type.
 */
using Newtonsoft.Json;

namespace RalroTor.InnerData
{
    public class R_Innner_Resp
    {
        /// <summary>
        /// "0" when the provider errCode is "00"; "-1" when it is not, or when a query result code
        /// is neither "00" nor "0".
        /// </summary>
        private string returnCode;
        [JsonProperty(PropertyName = "returnCode")]
        public string ReturnCode
        {
            get { return returnCode; }
            set { returnCode = value; }
        }
        /// <summary>
        /// Filled only on failure, from errInfo or, for the query types, from queryResDesc.
        /// </summary>
        private string returnMsg;
        [JsonProperty(PropertyName = "returnMsg")]
        public string ReturnMsg
        {
            get { return returnMsg; }
            set { returnMsg = value; }
        }
        /// <summary>
        /// "1" for a successful trade or query and "0" for a failure; MakeResponse sets it on every
        /// path.
        /// </summary>
        private string status;
        [JsonProperty(PropertyName = "status")]
        public string Status
        {
            get { return status; }
            set { status = value; }
        }

        /// <summary>
        /// Copied from the request on success; for SALEQUERY it is then replaced by the
        /// merchantOrderId the provider returns.
        /// </summary>
        private string outTradeNo;
        [JsonProperty(PropertyName = "outTradeNo")]
        public string OutTradeNo
        {
            get { return outTradeNo; }
            set { outTradeNo = value; }
        }
        /// <summary>
        /// The provider's order id for SALE and SALEQUERY, its retrieval reference number for
        /// CANCEL and REFUND, and the original retrieval reference for REFUNDQUERY.
        /// </summary>
        private string transactionId;
        [JsonProperty(PropertyName = "transactionId")]
        public string TransactionId
        {
            get { return transactionId; }
            set { transactionId = value; }
        }
        private string outTradeNo_Old;
        [JsonProperty(PropertyName = "outTradeNo_Old")]
        public string OutTradeNo_Old
        {
            get { return outTradeNo_Old; }
            set { outTradeNo_Old = value; }
        }
        private string transactionId_Old;
        [JsonProperty(PropertyName = "transactionId_Old")]
        public string TransactionId_Old
        {
            get { return transactionId_Old; }
            set { transactionId_Old = value; }
        }
        /// <summary>
        /// 下单时间：yyyyMMddHHmmss
        /// </summary>
        private string orderTime;
        [JsonProperty(PropertyName = "orderTime")]
        public string OrderTime
        {
            get { return orderTime; }
            set { orderTime = value; }
        }
        /// <summary>
        /// 支付时间：yyyyMMddHHmmss
        /// </summary>
        private string payTime;
        /// <summary>
        /// Built by joining the provider's date and time strings with no separator, except for
        /// SALEQUERY, which copies originalTransactionTime as is.
        /// </summary>
        [JsonProperty(PropertyName = "payTime")]
        public string PayTime
        {
            get { return payTime; }
            set { payTime = value; }
        }
        private string merchantId;
        [JsonProperty(PropertyName = "merchantId")]
        public string MerchantId
        {
            get { return merchantId; }
            set { merchantId = value; }
        }
        private string merchantName;
        [JsonProperty(PropertyName = "merchantName")]
        public string MerchantName
        {
            get { return merchantName; }
            set { merchantName = value; }
        }
        /// <summary>
        /// Amount as returned by the provider, turned to text; it is the refund invoice amount for
        /// REFUND and the original amount for REFUNDQUERY.
        /// </summary>
        private string actTotalFee;
        [JsonProperty(PropertyName = "actTotalFee")]
        public string ActTotalFee
        {
            get { return actTotalFee; }
            set { actTotalFee = value; }
        }
        /// <summary>
        /// The provider's total discount amount, set only for SALE and SALEQUERY.
        /// </summary>
        private string couponFee;
        [JsonProperty(PropertyName = "couponFee")]
        public string CouponFee
        {
            get { return couponFee; }
            set { couponFee = value; }
        }
        private string couponFee_Shop;
        [JsonProperty(PropertyName = "couponFee_Shop")]
        public string CouponFee_Shop
        {
            get { return couponFee_Shop; }
            set { couponFee_Shop = value; }
        }
         
        private string channelTradeNo;
        [JsonProperty(PropertyName = "channelTradeNo")]
        public string ChannelTradeNo
        {
            get { return channelTradeNo; }
            set { channelTradeNo = value; }
        }
        private string channelType;
        [JsonProperty(PropertyName = "channelType")]
        public string ChannelType
        {
            get { return channelType; }
            set { channelType = value; }
        }
        private string channelTypeName;
        [JsonProperty(PropertyName = "channelTypeName")]
        public string ChannelTypeName
        {
            get { return channelTypeName; }
            set { channelTypeName = value; }
        }
    }
}
