using System;
using System.Collections.Generic;
using System.Data;
using CommonService.PubData;
using RalroTor.DBProc;
using RalroTor.InnerData;
using RalroTor.Utils;
using Xunit;

namespace RalroTor.Tests
{
    /// <summary>
    /// The access token cached in row 13 (VAL5 token, VAL6 time written).
    /// </summary>
    public class TokenTests : PosTestBase
    {
        private static DataRow Row13()
        {
            // Reads the database each time, so a value changed by a trade or by Execute shows up
            // at once.
            return Rows("select VAL5,VAL6 from POS_INTERFACE where ID=13", new { }).Rows[0];
        }

        [Fact]
        public void Token_IsStoredAndReusedWithinTheHour()
        {
            Sale("T1", "100");
            DataRow first = Row13();
            Assert.Equal(32, first["VAL5"].ToString().Length);
            Assert.True(DateTime.Now - DateTime.Parse(first["VAL6"].ToString()) < TimeSpan.FromMinutes(1));

            Sale("T2", "100");
            DataRow second = Row13();
            // Same token and same time after a second sale means no token was fetched again; a new
            // fetch would give a new Guid and rewrite VAL6.
            Assert.Equal(first["VAL5"], second["VAL5"]);
            Assert.Equal(first["VAL6"], second["VAL6"]);
        }

        [Fact]
        public void Token_OlderThanAnHourIsFetchedAgain()
        {
            Sale("T3", "100");
            string oldToken = Row13()["VAL5"].ToString();
            string oldTime = DateTime.Now.AddMinutes(-61).ToString("yyyy-MM-dd HH:mm:ss");
            Execute("update POS_INTERFACE set VAL6=:VAL6 where ID=13", new { VAL6 = oldTime });

            // ReturnCode "0" shows the sale still succeeds with the newly fetched token.
            Assert.Equal("0", Sale("T4", "100").ReturnCode);
            DataRow row = Row13();
            Assert.NotEqual(oldToken, row["VAL5"]);
            Assert.NotEqual(oldTime, row["VAL6"]);
        }

        [Fact]
        public void Token_RefusedForAWrongAppKeyFailsTheTrade()
        {
            Execute("update POS_INTERFACE set APPKEY='wrong-key' where ID=13", new { });

            Assert.Contains("获取token失败", Refusal(new { interfaceId = "13", tradeType = "SALE", outTradeNo = "T5", totalFee = "100", buyerCode = "134567890123456789" }));
            // The failed token fetch stops the trade before any payment row is saved.
            Assert.Equal(0, Rows("select * from POS_O2OPAY", new { }).Rows.Count);
        }
    }

    /// <summary>
    /// The interface log, switched on by VAL4 "1".
    /// </summary>
    public class InterfaceLogTests : PosTestBase
    {
        private static DataTable Log(string orderNo)
        {
            // Filtering on the query's NAME leaves out any rows the preceding Sale logs. Ordering
            // by ID puts the request row first.
            return Rows("select * from INTERFACE_LOG where ORDERNO=:ORDERNO and NAME='Pos通支付查询' order by ID", new { ORDERNO = orderNo });
        }

        private static object Query(string orderNo)
        {
            // Each test makes its sale under outTradeNo L1 but gives its query its own orderNo, so
            // Log picks out only that query's rows.
            return new { interfaceId = "13", tradeType = "SALEQUERY", orderNo = orderNo, outTradeNo = "L1" };
        }

        [Fact]
        public void Log_On_WritesRequestAndResponseRowsWithOneTag()
        {
            Sale("L1", "100");
            Call(Query("Q1"));

            DataTable log = Log("Q1");
            Assert.Equal(2, log.Rows.Count);
            // SQLite gives integers back as long, hence -1L. The request row has an empty RESPONSE
            // until the reply row, status 1, follows with the same TAG.
            Assert.Equal(-1L, log.Rows[0]["STATUS"]);
            Assert.Equal("", log.Rows[0]["RESPONSE"]);
            Assert.Equal(1L, log.Rows[1]["STATUS"]);
            Assert.Contains("\"errCode\":\"00\"", log.Rows[1]["RESPONSE"].ToString());
            Assert.Equal(log.Rows[0]["TAG"], log.Rows[1]["TAG"]);
        }

        [Fact]
        public void Log_Off_WritesNone()
        {
            // With VAL4 set to anything but "1", the sale is not logged either, so the whole table
            // stays empty.
            Execute("update POS_INTERFACE set VAL4='0' where ID=13", new { });

            Sale("L1", "100");
            Call(Query("Q2"));

            Assert.Equal(0, Rows("select * from INTERFACE_LOG", new { }).Rows.Count);
        }

        [Fact]
        public void Log_GatewayUnreachable_OnlyTheRequestRowAndTheCallFails()
        {
            Sale("L1", "100");
            // With the listener closed the POST fails, so only the request row, written before the
            // call, exists.
            gateway.Stop();

            Assert.Contains("调用失败", Refusal(Query("Q3")));
            DataTable log = Log("Q3");
            Assert.Equal(1, log.Rows.Count);
            Assert.Equal(-1L, log.Rows[0]["STATUS"]);
        }
    }

    /// <summary>
    /// Requests that are refused, by the plug-in or by the gateway.
    /// </summary>
    public class RefusalTests : PosTestBase
    {
        [Fact]
        public void Refusals_OfTheRequestItself()
        {
            // A plain string cannot be converted to the request object.
            Assert.Contains("入参转化失败", Refusal("not a request"));
            Assert.Contains("交易类型错误", Refusal(new { interfaceId = "13", outTradeNo = "X1" }));
            // The trade type is matched by case: "sale" is refused, though "SALE" is accepted
            // elsewhere.
            Assert.Contains("不支持此交易类型", Refusal(new { interfaceId = "13", tradeType = "sale", outTradeNo = "X1", totalFee = "100" }));
            // Both an empty amount and a non-numeric one ("abc" below) are refused as amount
            // errors.
            Assert.Contains("金额错误", Refusal(new { interfaceId = "13", tradeType = "SALE", outTradeNo = "X1", totalFee = "", buyerCode = "134567890123456789" }));
            Assert.Contains("金额错误", Refusal(new { interfaceId = "13", tradeType = "REFUND", outTradeNo = "X1", outTradeNo_Old = "X0", totalFee = "abc" }));
            // No interfaceId means interface 12, which has no settings row.
            Assert.Contains("此接口参数未定义", Refusal(new { tradeType = "SALEQUERY", outTradeNo = "X1" }));
        }

        [Fact]
        public void GatewayErrorCode_MapsToReturnCodeMinusOneAndSavesNothing()
        {
            // No sale was made, so the gateway answers error "30". General still returns true, and
            // the gateway's errInfo comes back in ReturnMsg.
            R_Innner_Resp res = Call(new { interfaceId = "13", tradeType = "SALEQUERY", orderNo = "ORD-X2", outTradeNo = "X2" });

            Assert.Equal("-1", res.ReturnCode);
            Assert.Equal("0", res.Status);
            Assert.Equal("原交易不存在", res.ReturnMsg);
            Assert.Equal(0, Rows("select * from POS_O2OPAY", new { }).Rows.Count);
        }
    }

    /// <summary>
    /// The public calls offered beside the trades.
    /// </summary>
    public class HelperTests : PosTestBase
    {
        [Fact]
        public void CreateLinkString_JoinsPairsInKeyOrder()
        {
            // The dictionary keeps its keys sorted, so the insertion order here does not matter:
            // appId, nonce, timestamp.
            SortedDictionary<string, string> pairs = new SortedDictionary<string, string>() { { "nonce", "n1" }, { "appId", "a1" }, { "timestamp", "20261213" } };

            Assert.Equal("appId=a1&nonce=n1&timestamp=20261213", WebUtils.CreateLinkString(pairs));
            // An empty dictionary gives an empty string.
            Assert.Equal("", WebUtils.CreateLinkString(new SortedDictionary<string, string>()));
        }

        [Fact]
        public void GetChannelType_NamesTheListedChannels()
        {
            Assert.Equal("WECHAT", CommonData.GetChannelType(ChannelType.CT_WX));
            Assert.Equal("ALIPAY", CommonData.GetChannelType(ChannelType.CT_ZFB));
            Assert.Equal("BANK", CommonData.GetChannelType(ChannelType.CT_BANK));
            Assert.Equal("OTHER", CommonData.GetChannelType(ChannelType.CT_OTHERS));
            // CT_YLEWM has no name and maps to "".
            Assert.Equal("", CommonData.GetChannelType(ChannelType.CT_YLEWM));
        }

        [Fact]
        public void SavePaymentDetail_ByFields_SavesItsRow()
        {
            R_Innner_Resp res = new R_Innner_Resp() { ActTotalFee = "800", CouponFee = "20", CouponFee_Shop = "5", TransactionId = "TX1", OutTradeNo = "S9" };
            MsgInfo msgInfo;

            // Judging by the row checked below, the second argument is stored as BUYERCODE and the
            // third as PAYCODE, and PAYTYPE stays empty. The string amounts become integers, read
            // back as long.
            Assert.True(PosDBProc.SavePaymentDetail("SALE", "WECHAT", "05", "01", "7", "ORD9", res, out msgInfo));

            DataRow row = Rows("select * from POS_O2OPAY", new { }).Rows[0];
            Assert.Equal("ORD9", row["ORDERNO"]);
            Assert.Equal("05", row["PAYCODE"]);
            Assert.Equal("01", row["POSID"]);
            Assert.Equal("7", row["RECEIPTNO"]);
            Assert.Equal("SALE", row["APPTYPE"]);
            Assert.Equal("WECHAT", row["BUYERCODE"]);
            Assert.Equal("", row["PAYTYPE"]);
            Assert.Equal(800L, row["ACTTOTALFEE"]);
            Assert.Equal(20L, row["COUPONFEE"]);
            Assert.Equal(5L, row["COUPONFEE_SHOP"]);
            Assert.Equal("TX1", row["TRANSACTIONID"]);
            Assert.Equal("S9", row["OUTTRADENO"]);

            // A reply without coupon amounts saves them as 0.
            Assert.True(PosDBProc.SavePaymentDetail("SALE", "WECHAT", "05", "01", "8", "ORD10", new R_Innner_Resp() { ActTotalFee = "300", TransactionId = "TX2", OutTradeNo = "S10" }, out msgInfo));
            row = Rows("select * from POS_O2OPAY where ORDERNO='ORD10'", new { }).Rows[0];
            Assert.Equal(0L, row["COUPONFEE"]);
            Assert.Equal(0L, row["COUPONFEE_SHOP"]);
        }
    }
}
