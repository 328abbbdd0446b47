using CommonService;
using System.ComponentModel;

namespace RalroTor.InnerData
{
    /// <summary>
    /// The description text is the channel code used as a string, while the numbers are internal
    /// values.
    /// </summary>
    public enum ChannelType
    {
        [Description("WECHAT")]
        CT_WX = 1,
        [Description("ALIPAY")]
        CT_ZFB = 2,
        [Description("YLEWM")]
        CT_YLEWM = 3,
        [Description("BANK")]
        CT_BANK = 4,
        [Description("OTHER")]
        CT_OTHERS = 5
    }
    /// <summary>
    /// 支付业务状态
    /// </summary>
    public enum TradeStatus
    {
        /// <summary>
        /// 失败
        /// </summary>
        TS_FAILED = 0,
        /// <summary>
        /// 成功
        /// </summary>
        TS_SUCCESS = 1,
        /// <summary>
        /// 进行中，执行查询
        /// </summary>
        TS_NEEDQUERY = 2,//进行中，要在一定时间内进行查询查单
        /// <summary>
        /// 未知，交易状态未知，需要调用【订单查询接口】确认交易状态
        /// </summary>
        TS_UNKNOWN = 3
    }
}
