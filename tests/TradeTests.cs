/*
 * Runs sale, sale query, cancel, refund and refund query through the shared Call helper, then
 * checks both the response fields and the row saved in POS_O2OPAY. Every test after the first
 * seeds a payment with the Sale helper. The later trade then refers back to it, either by
 * transaction id or by passing its outTradeNo as outTradeNo_Old, so its assertions depend on that
 * earlier payment being stored. Saved rows are read back by APPTYPE, with one row expected per
 * trade type.
 */
using System.Data;
using RalroTor.InnerData;
using Xunit;

namespace RalroTor.Tests
{
    /// <summary>
    /// The five trades through PosProc.General, each with the payment row it saves.
    /// </summary>
    public class TradeTests : PosTestBase
    {
        /// <summary>
        /// Fetches the saved payment for one trade type. Asserting exactly one row means a missing
        /// row, or a second row with the same APPTYPE, fails the test instead of returning
        /// whichever row comes first.
        /// </summary>
        private static DataRow Payment(string appType)
        {
            DataTable dt = Rows("select * from POS_O2OPAY where APPTYPE=:APPTYPE", new { APPTYPE = appType });
            Assert.Equal(1, dt.Rows.Count);
            return dt.Rows[0];
        }

        [Fact]
        public void Sale_PaysWithGoodsDiscountAndSavesPayment()
        {
            // The attach list carries the goods: 2 × 500 gives the totalFee of 1000. The 150 goods
            // discount is expected back as CouponFee, which leaves an ActTotalFee of 1000 − 150 =
            // 850.
            R_Innner_Resp res = Call(new
            {
                interfaceId = "13", tradeType = "SALE", orderNo = "ORD1", sktno = "01", jlbh = "7", storeId = "001",
                outTradeNo = "S1", totalFee = "1000", buyerCode = "284567890123456789",
                attach = "[{\"goodsId\":\"G1\",\"goodsName\":\"Tea\",\"quantity\":\"2\",\"price\":500,\"discount\":150}]"
            });

            Assert.Equal("0", res.ReturnCode);
            Assert.Equal("1", res.Status);
            Assert.Equal("S1", res.OutTradeNo);
            Assert.Equal("850", res.ActTotalFee);
            Assert.Equal("150", res.CouponFee);
            Assert.Equal("支付宝", res.ChannelTypeName);
            Assert.Equal(14, res.PayTime.Length);
            Assert.False(string.IsNullOrEmpty(res.TransactionId));

            DataRow row = Payment("SALE");
            Assert.Equal("ORD1", row["ORDERNO"]);
            Assert.Equal("01", row["POSID"]);
            Assert.Equal("7", row["RECEIPTNO"]);
            Assert.Equal("284567890123456789", row["BUYERCODE"]);
            // Fee columns are compared with long values, so the stored amounts must come back as
            // Int64 and not as the strings used in the response.
            Assert.Equal(850L, row["ACTTOTALFEE"]);
            Assert.Equal(150L, row["COUPONFEE"]);
            Assert.Equal(res.TransactionId, row["TRANSACTIONID"]);
            Assert.Equal("S1", row["OUTTRADENO"]);
            // The channel trade number from the response is stored in PARAM1.
            Assert.Equal(res.ChannelTradeNo, row["PARAM1"]);
        }

        [Fact]
        public void SaleQuery_FindsThePaymentByItsTransactionId()
        {
            R_Innner_Resp sale = Sale("S2", "1200");

            // The query passes only the sale's transaction id, so the outTradeNo, amount and pay
            // time it returns must all come from the stored sale.
            R_Innner_Resp res = Call(new { interfaceId = "13", tradeType = "SALEQUERY", orderNo = "ORD-S2", transactionId = sale.TransactionId });

            Assert.Equal("0", res.ReturnCode);
            Assert.Equal("1", res.Status);
            Assert.Equal("S2", res.OutTradeNo);
            Assert.Equal(sale.TransactionId, res.TransactionId);
            Assert.Equal("1200", res.ActTotalFee);
            Assert.Equal(sale.PayTime, res.PayTime);
            Assert.Equal(1200L, Payment("SALEQUERY")["ACTTOTALFEE"]);
        }

        [Fact]
        public void Cancel_VoidsThePayment()
        {
            Sale("S3", "500");

            // The cancel identifies the sale only through outTradeNo_Old and is expected to void
            // the full 500.
            R_Innner_Resp res = Call(new { interfaceId = "13", tradeType = "CANCEL", orderNo = "ORD-S3", outTradeNo_Old = "S3" });

            Assert.Equal("0", res.ReturnCode);
            Assert.Equal("1", res.Status);
            Assert.Equal("S3", res.OutTradeNo_Old);
            Assert.Equal("500", res.ActTotalFee);
            Assert.False(string.IsNullOrEmpty(res.TransactionId));
            DataRow row = Payment("CANCEL");
            Assert.Equal(500L, row["ACTTOTALFEE"]);
            Assert.Equal(res.TransactionId, row["TRANSACTIONID"]);
        }

        [Fact]
        public void Refund_RefundsPartOfThePayment()
        {
            Sale("S4", "1000");

            // Refunds 400 of the 1000 paid, which is why ActTotalFee is 400. The refund number R4
            // is expected in OUTREFUNDNO.
            R_Innner_Resp res = Call(new { interfaceId = "13", tradeType = "REFUND", orderNo = "ORD-S4", outTradeNo = "R4", refundNo = "R4", outTradeNo_Old = "S4", totalFee = "400" });

            Assert.Equal("0", res.ReturnCode);
            Assert.Equal("1", res.Status);
            Assert.Equal("R4", res.OutTradeNo);
            Assert.Equal("S4", res.OutTradeNo_Old);
            Assert.Equal("400", res.ActTotalFee);
            DataRow row = Payment("REFUND");
            Assert.Equal(400L, row["ACTTOTALFEE"]);
            Assert.Equal("R4", row["OUTREFUNDNO"]);
            Assert.Equal(res.TransactionId, row["TRANSACTIONID"]);
        }

        [Fact]
        public void RefundQuery_FindsTheRefund()
        {
            Sale("S5", "1000");
            R_Innner_Resp refund = Call(new { interfaceId = "13", tradeType = "REFUND", orderNo = "ORD-S5", outTradeNo = "R5", outTradeNo_Old = "S5", totalFee = "300" });

            // Looks up the refund by its own outTradeNo together with the original sale's. It
            // expects the refund's 300, transaction id and pay time, not the sale's.
            R_Innner_Resp res = Call(new { interfaceId = "13", tradeType = "REFUNDQUERY", orderNo = "ORD-S5", outTradeNo = "R5", outTradeNo_Old = "S5" });

            Assert.Equal("0", res.ReturnCode);
            Assert.Equal("1", res.Status);
            Assert.Equal("R5", res.OutTradeNo);
            Assert.Equal("300", res.ActTotalFee);
            Assert.Equal(refund.TransactionId, res.TransactionId);
            Assert.Equal(refund.PayTime, res.PayTime);
            Assert.Equal(300L, Payment("REFUNDQUERY")["ACTTOTALFEE"]);
        }
    }
}
