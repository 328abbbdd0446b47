/*
 * Holds the five trade type codes that PosProc compares requests against, and turns a ChannelType
 * value into the channel name string written to responses.
 */
namespace RalroTor.InnerData
{
    public class CommonData
    {
        public const string TRADETYPE_SALE = "SALE";
        public const string TRADETYPE_QUERY = "SALEQUERY";
        public const string TRADETYPE_CANCEL = "CANCEL";
        public const string TRADETYPE_REFUND = "REFUND";
        public const string TRADETYPE_REFUNDQUERY = "REFUNDQUERY";

        public static string GetChannelType(ChannelType channelType)
        {
            switch (channelType)
            {
                case ChannelType.CT_BANK:
                    return "BANK";
                case ChannelType.CT_WX:
                    return "WECHAT";
                case ChannelType.CT_ZFB:
                    return "ALIPAY";
                case ChannelType.CT_OTHERS:
                    return "OTHER";
            }

            // Enum values outside the four cases return an empty string rather than throwing.
            return "";
        }
    }
}
