using System;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using CommonService.PubData;
using CommonService.Utils.Db;
using Microsoft.Data.Sqlite;
using PosGateway;
using RalroTor.InnerData;
using RalroTor.Proc;
using Xunit;

// The database setting is one environment variable for the whole process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RalroTor.Tests
{
    /// <summary>
    /// Each test gets a fresh SQLite database made from the shipped SQL files and the gateway's
    /// stand-in on a free loopback port, which row 13's URL points at.
    /// </summary>
    public abstract class PosTestBase : IDisposable
    {
        protected GatewayServer gateway;
        private string dbPath = Path.Combine(Path.GetTempPath(), "ralrotor-" + Guid.NewGuid().ToString("N") + ".db");

        protected PosTestBase()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            gateway = new GatewayServer(port, GatewayServer.DefaultAppId, GatewayServer.DefaultAppKey);
            gateway.Start();

            Environment.SetEnvironmentVariable("COMMONSERVICE_DB", "Data Source=" + dbPath);
            Execute(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "POS_INTERFACE.sql"))
                + File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "CommonService.sql")), new { });
            Execute("update POS_INTERFACE set URL=:URL where ID=13", new { URL = "http://127.0.0.1:" + port });
        }

        public void Dispose()
        {
            gateway.Stop();
            SqliteConnection.ClearAllPools();
            File.Delete(dbPath);
        }

        protected static void Execute(string sql, object param)
        {
            DbHelper.InsertOrUpdateSqlWithTran(sql, param);
        }

        protected static DataTable Rows(string sql, object param)
        {
            return DbHelper.SelectAll(sql, param);
        }

        /// <summary>
        /// Calls the plug-in as the host does and gives the response; General must return true.
        /// </summary>
        protected static R_Innner_Resp Call(object request)
        {
            object resObj;
            MsgInfo msgInfo;
            Assert.True(PosProc.General(request, out resObj, out msgInfo), "" + msgInfo);
            return (R_Innner_Resp)resObj;
        }

        /// <summary>
        /// Calls the plug-in expecting a refusal and gives its message.
        /// </summary>
        protected static string Refusal(object request)
        {
            object resObj;
            MsgInfo msgInfo;
            Assert.False(PosProc.General(request, out resObj, out msgInfo));
            Assert.Null(resObj);
            return msgInfo.ToString();
        }

        protected static R_Innner_Resp Sale(string outTradeNo, string totalFee)
        {
            return Call(new { interfaceId = "13", tradeType = "SALE", orderNo = "ORD-" + outTradeNo, sktno = "01", jlbh = "7", storeId = "001", outTradeNo = outTradeNo, totalFee = totalFee, buyerCode = "134567890123456789" });
        }
    }
}
