// Stand-in for the host's framework library (CommonProc): only the members that the plug-in calls.
using System;
using CommonService.PubData;
using CommonService.Utils.Db;

namespace CommonProc
{
    public class CommonProc
    {
        /// <summary>
        /// 保存O2O支付记录: one row in POS_O2OPAY; false with msgInfo when the write fails.
        /// </summary>
        public static bool SavePayment_o2o(P_PosO2OPay req, R_PosO2OPay res, ref MsgInfo msgInfo)
        {
            try
            {
                DbHelper.InsertOrUpdateSqlWithTran("insert into POS_O2OPAY (GUID,ORDERNO,PAYCODE,POSID,PAYTYPE,RECEIPTNO,APPTYPE,BUYERCODE,"
                    + "ACTTOTALFEE,COUPONFEE,COUPONFEE_SHOP,TRANSACTIONID,OUTTRADENO,OUTREFUNDNO,PARAM1,CREATETIME)"
                    + " values (:GUID,:ORDERNO,:PAYCODE,:POSID,:PAYTYPE,:RECEIPTNO,:APPTYPE,:BUYERCODE,"
                    + ":ACTTOTALFEE,:COUPONFEE,:COUPONFEE_SHOP,:TRANSACTIONID,:OUTTRADENO,:OUTREFUNDNO,:PARAM1,:CREATETIME)",
                    new
                    {
                        GUID = req.Guid,
                        ORDERNO = req.Orderno,
                        PAYCODE = req.PayCode,
                        POSID = req.PosId,
                        PAYTYPE = req.PayType,
                        RECEIPTNO = req.ReceiptNo,
                        APPTYPE = req.AppType,
                        BUYERCODE = req.BuyerCode,
                        ACTTOTALFEE = res.actTotalFee,
                        COUPONFEE = res.couponFee,
                        COUPONFEE_SHOP = res.couponFee_Shop,
                        TRANSACTIONID = res.transactionId,
                        OUTTRADENO = res.outTradeNo,
                        OUTREFUNDNO = res.outRefundNo,
                        PARAM1 = res.param1,
                        CREATETIME = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                    });
                return true;
            }
            catch (Exception ex)
            {
                msgInfo = ErrorMsg.E2002("保存支付信息失败:" + ex.Message);
                return false;
            }
        }
    }
}
