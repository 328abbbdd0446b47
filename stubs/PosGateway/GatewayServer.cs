// Stand-in for the card/QR payment gateway: an HTTP server on 127.0.0.1 that issues access tokens,
// keeps its trades in memory and computes every reply from the request and the stored trade.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PosGateway
{
    public class GatewayServer
    {
        public const string DefaultAppId = "demo-app-id";
        public const string DefaultAppKey = "demo-app-key";
        private const string TokenPrefix = "OPEN-ACCESS-TOKEN AccessToken=";

        private HttpListener listener = new HttpListener();
        private string appId;
        private string appKey;
        private HashSet<string> tokens = new HashSet<string>();
        private Dictionary<string, Payment> payments = new Dictionary<string, Payment>();   // by merchantOrderId
        private Dictionary<string, Refund> refunds = new Dictionary<string, Refund>();      // by refundRequestId
        private long serial = DateTime.Now.Ticks % 1000000000;

        private class Payment
        {
            public string MerchantOrderId, OrderId, RetrievalRefNum, PayCode, ThirdPartyName, ThirdPartyOrderId;
            public int TransactionAmount, DiscountAmount, Refunded;
            public bool Voided;
            public DateTime Time;
            public int Amount { get { return TransactionAmount - DiscountAmount; } }
        }

        private class Refund
        {
            public Payment Payment;
            public string RetrievalRefNum;
            public int Amount;
            public DateTime Time;
        }

        public GatewayServer(int port, string appId, string appKey)
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            this.appId = appId;
            this.appKey = appKey;
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                try
                {
                    string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    object reply = Handle(ctx.Request.Url.AbsolutePath, ctx.Request.Headers["Authorization"], JObject.Parse(body));
                    if (reply == null)
                    {
                        ctx.Response.StatusCode = 404;
                    }
                    else
                    {
                        byte[] data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply));
                        ctx.Response.ContentType = "application/json; charset=utf-8";
                        ctx.Response.OutputStream.Write(data, 0, data.Length);
                    }
                }
                catch (Exception ex)
                {
                    ctx.Response.StatusCode = 400;
                    Console.Error.WriteLine("PosGateway: " + ex.Message);
                }
                ctx.Response.Close();
            }
        }

        private object Handle(string path, string authorization, JObject req)
        {
            Func<JObject, object> handler;
            switch (path)
            {
                case "/v1/token/access": return Token(req);
                case "/v2/poslink/transaction/pay": handler = Pay; break;
                case "/v2/poslink/transaction/query": handler = Query; break;
                case "/v2/poslink/transaction/voidpayment": handler = Void; break;
                case "/v2/poslink/transaction/refund": handler = DoRefund; break;
                case "/v2/poslink/transaction/query-refund": handler = QueryRefund; break;
                default: return null;
            }
            if (authorization == null || !authorization.StartsWith(TokenPrefix)
                || !tokens.Contains(authorization.Substring(TokenPrefix.Length)))
            {
                return Error("10", "AccessToken无效");
            }
            return handler(req);
        }

        private object Token(JObject req)
        {
            if ((string)req["appId"] != appId)
            {
                return Error("01", "appId无效");
            }
            string text = appId + (string)req["timestamp"] + (string)req["nonce"] + appKey;
            string signature = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(text))).ToLower();
            if ((string)req["signature"] != signature)
            {
                return Error("02", "签名错误");
            }
            string token = Guid.NewGuid().ToString("N");
            tokens.Add(token);
            return new { errCode = "00", errInfo = "成功", accessToken = token, expiresIn = 3600 };
        }

        private object Pay(JObject req)
        {
            string merchantOrderId = (string)req["merchantOrderId"];
            string payCode = (string)req["payCode"];
            if (string.IsNullOrEmpty(merchantOrderId) || payments.ContainsKey(merchantOrderId))
            {
                return Error("20", "商户订单号为空或重复");
            }
            if (string.IsNullOrEmpty(payCode))
            {
                return Error("21", "付款码为空");
            }
            JArray goods = req["goods"] as JArray;
            Payment p = new Payment();
            p.MerchantOrderId = merchantOrderId;
            p.PayCode = payCode;
            p.TransactionAmount = (int)req["transactionAmount"];
            p.DiscountAmount = goods == null ? 0 : goods.Sum(g => (int?)g["discount"] ?? 0);
            p.Time = DateTime.Now;
            p.OrderId = p.Time.ToString("yyyyMMdd") + NextSerial();
            p.RetrievalRefNum = NextSerial();
            // 付款码: 1开头微信, 2或3开头支付宝, 其余银联
            p.ThirdPartyName = payCode.StartsWith("1") ? "微信支付" : payCode.StartsWith("2") || payCode.StartsWith("3") ? "支付宝" : "银联二维码";
            p.ThirdPartyOrderId = "T" + p.OrderId;
            payments[merchantOrderId] = p;
            return new
            {
                errCode = "00", errInfo = "成功",
                transactionTime = p.Time.ToString("HHmmss"),
                transactionDateWithYear = p.Time.ToString("yyyyMMdd"),
                settlementDateWithYear = p.Time.ToString("yyyyMMdd"),
                retrievalRefNum = p.RetrievalRefNum,
                transactionAmount = p.TransactionAmount,
                amount = p.Amount,
                actualTransactionAmount = p.Amount,
                orderId = p.OrderId,
                thirdPartyName = p.ThirdPartyName,
                thirdPartyOrderId = p.ThirdPartyOrderId,
                totalDiscountAmount = p.DiscountAmount
            };
        }

        private object Query(JObject req)
        {
            Payment p = Find(req);
            if (p == null)
            {
                return Error("30", "原交易不存在");
            }
            if (p.Voided)
            {
                return new { errCode = "00", errInfo = "成功", queryResCode = "1", queryResDesc = "交易已撤销", merchantOrderId = p.MerchantOrderId, orderId = p.OrderId };
            }
            return new
            {
                errCode = "00", errInfo = "成功",
                queryResCode = "0", queryResDesc = "交易成功",
                originalTransactionTime = p.Time.ToString("yyyyMMddHHmmss"),
                originalSettlementDate = p.Time.ToString("yyyyMMdd"),
                originalPayCode = p.PayCode,
                origialRetrievalRefNum = p.RetrievalRefNum,
                originalTransactionAmount = p.TransactionAmount,
                merchantOrderId = p.MerchantOrderId,
                orderId = p.OrderId,
                refundAmonunt = p.Refunded,
                totalDiscountAmount = p.DiscountAmount,
                amount = p.Amount,
                thirdPartyName = p.ThirdPartyName,
                thirdPartyOrderId = p.ThirdPartyOrderId
            };
        }

        private object Void(JObject req)
        {
            Payment p = Find(req);
            if (p == null)
            {
                return Error("30", "原交易不存在");
            }
            if (p.Voided || p.Refunded > 0)
            {
                return Error("22", "原交易已撤销或已退货");
            }
            p.Voided = true;
            DateTime now = DateTime.Now;
            return new
            {
                errCode = "00", errInfo = "成功",
                transactionTime = now.ToString("HHmmss"),
                transactionDateWithYear = now.ToString("yyyyMMdd"),
                settlementDateWithYear = now.ToString("yyyyMMdd"),
                retrievalRefNum = NextSerial(),
                transactionAmount = p.TransactionAmount,
                actualTransactionAmount = p.Amount,
                thirdPartyName = p.ThirdPartyName
            };
        }

        private object DoRefund(JObject req)
        {
            Payment p = Find(req);
            string refundRequestId = (string)req["refundRequestId"];
            int amount = (int)req["transactionAmount"];
            if (p == null)
            {
                return Error("30", "原交易不存在");
            }
            if (string.IsNullOrEmpty(refundRequestId) || refunds.ContainsKey(refundRequestId))
            {
                return Error("20", "退货请求号为空或重复");
            }
            if (p.Voided)
            {
                return Error("22", "原交易已撤销");
            }
            if (amount > p.Amount - p.Refunded)
            {
                return Error("23", "退货金额超过可退金额" + (p.Amount - p.Refunded));
            }
            Refund r = new Refund() { Payment = p, Amount = amount, RetrievalRefNum = NextSerial(), Time = DateTime.Now };
            refunds[refundRequestId] = r;
            p.Refunded += amount;
            return new
            {
                errCode = "00", errInfo = "成功",
                transactionTime = r.Time.ToString("HHmmss"),
                transactionDateWithYear = r.Time.ToString("yyyyMMdd"),
                settlementDateWithYear = r.Time.ToString("yyyyMMdd"),
                retrievalRefNum = r.RetrievalRefNum,
                thirdPartyName = p.ThirdPartyName,
                transactionAmount = amount,
                refundInvoiceAmount = amount.ToString(),
                totalRefundPromotionAmt = 0
            };
        }

        private object QueryRefund(JObject req)
        {
            Refund r;
            if (!refunds.TryGetValue((string)req["refundRequestId"] ?? "", out r))
            {
                return Error("31", "退货交易不存在");
            }
            return new
            {
                errCode = "00", errInfo = "成功",
                queryResCode = "0", queryResDesc = "退货成功",
                transactionTime = r.Time.ToString("HHmmss"),
                transactionDate = r.Time.ToString("yyyyMMdd"),
                settlementDate = r.Time.ToString("yyyyMMdd"),
                originalAmount = r.Amount.ToString(),
                origialRetrievalRefNum = r.RetrievalRefNum,
                orderId = r.Payment.OrderId,
                refundInvoiceAmount = r.Amount.ToString(),
                amount = r.Amount
            };
        }

        private Payment Find(JObject req)
        {
            string merchantOrderId = (string)req["merchantOrderId"];
            string orderId = (string)req["originalOrderId"];
            return payments.Values.FirstOrDefault(p => p.MerchantOrderId == merchantOrderId || p.OrderId == orderId);
        }

        private string NextSerial()
        {
            return (++serial).ToString("D12");
        }

        private static object Error(string code, string info)
        {
            return new { errCode = code, errInfo = info };
        }
    }
}
