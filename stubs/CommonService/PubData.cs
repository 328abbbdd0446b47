// Stand-in for the host's framework library (CommonService.PubData): only the members that the plug-in calls.
namespace CommonService.PubData
{
    /// <summary>
    /// A message with its code, handed back to the checkout when a call fails.
    /// </summary>
    public class MsgInfo
    {
        private string code;
        private string text;

        public MsgInfo(string code, string text)
        {
            this.code = code;
            this.text = text;
        }

        public override string ToString()
        {
            return code + ":" + text;
        }
    }

    /// <summary>
    /// E2001: the request itself is wrong; E2002: the interface call failed.
    /// </summary>
    public class ErrorMsg
    {
        public static MsgInfo E2001(string text)
        {
            return new MsgInfo("E2001", text);
        }

        public static MsgInfo E2002(string text)
        {
            return new MsgInfo("E2002", text);
        }
    }

    /// <summary>
    /// 收款方式类型
    /// </summary>
    public enum DicStatusTongJi
    {
        /// <summary>
        /// 第三方支付
        /// </summary>
        ThirdPartyPos = 9
    }

    /// <summary>
    /// O2O支付的订单信息
    /// </summary>
    public class P_PosO2OPay
    {
        public string Orderno { get; set; }
        public string PayCode { get; set; }
        public string PosId { get; set; }
        public string PayType { get; set; }
        public string ReceiptNo { get; set; }
        public string AppType { get; set; }
        public string BuyerCode { get; set; }
        public string Guid { get; set; }
    }

    /// <summary>
    /// O2O支付的结果，金额以分为单位
    /// </summary>
    public class R_PosO2OPay
    {
        public int actTotalFee { get; set; }
        public int couponFee { get; set; }
        public int couponFee_Shop { get; set; }
        public string transactionId { get; set; }
        public string outTradeNo { get; set; }
        public string outRefundNo { get; set; }
        public string param1 { get; set; }
    }
}
