/*
 * Reads and writes POS interface settings in the POS_INTERFACE table and turns payment results
 * into records passed to CommonProc.CommonProc.SavePayment_o2o. GetInterfaceParam and
 * GetTokenForDB each select one configuration row and copy it into an InterfaceParam. The first
 * filters by interface id plus optional POS and store numbers; the second filters by the fixed id
 * 13 and an app key. SaveTokenForDB writes a token and its write time into VAL5 and VAL6 of that
 * id-13 row, and GetTokenForDB returns the token only while that time is within the last hour.
 * Both SavePaymentDetail overloads map request and response fields onto P_PosO2OPay and
 * R_PosO2OPay before saving.
 */
using CommonService;
using CommonService.PubData;
using CommonService.Utils;
using CommonService.Utils.Db;
using RalroTor.Data;
using RalroTor.InnerData;
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;

namespace RalroTor.DBProc
{
    /// <summary>
    /// Only static methods and no fields, so calls share no state; each method builds its own SQL
    /// text and parameter object.
    /// </summary>
    public class PosDBProc
    {
        /// <summary>
        /// POS外接接口下载
        /// </summary>
        /// <param name="reqObj">入口对象</param>
        /// <param name="res">接口要素</param>
        /// <param name="msg">返回消息</param>
        /// <returns>提示状态，成功返回true,否则返回false</returns>
        public static bool GetInterfaceParam(P_Innner_Request reqObj, out InterfaceParam res, out string msg)
        {

            msg = string.Empty;
            res = null;
            // Parsed before the try block, so a null or non-numeric InterfaceId throws to the
            // caller instead of returning false with a message.
            int interfaceId = int.Parse(reqObj.InterfaceId);
            StringBuilder strSql = new StringBuilder();
            try
            {
                object param;
                strSql.Append("select ID,NAME,APPKEY,APPSECRET,URL,VAL1,VAL2,VAL3,VAL4,VAL5,VAL6 from POS_INTERFACE WHERE ID=:ID ");
                // Each filter clause is appended only when its input is non-empty; the OR against
                // -1 also lets a row whose VAL1 is -1 match any POS number, and likewise for FDBH.
                if (!string.IsNullOrEmpty(reqObj.Sktno))
                {
                    strSql.Append(" AND (VAL1=:SKTNO OR VAL1=:SKTNO1) ");
                }
                if (!string.IsNullOrEmpty(reqObj.StoreId))
                {
                    strSql.Append(" AND (FDBH=:FDBH OR FDBH=:FDBH1) ");
                }

                // The object always carries all five values, even when a clause above was skipped
                // and its placeholders are absent from the SQL.
                param = new
                {
                    ID = reqObj.InterfaceId,
                    SKTNO = reqObj.Sktno,
                    SKTNO1 = -1,
                    FDBH = reqObj.StoreId,
                    FDBH1 = -1
                };
                DataTable dt = DbHelper.SelectAll(strSql.ToString(), param);

                // Only the first returned row is read; the query has no ORDER BY, so with several
                // matches this code does not fix which row is used.
                if (dt != null && dt.Rows.Count > 0)
                {
                    res = new InterfaceParam();
                    // Id comes from the parsed request value rather than the ID column, which the
                    // WHERE clause already makes equal.
                    res.Id = interfaceId;
                    res.Name = DbUtils.GetString(dt.Rows[0]["NAME"]);
                    res.Url = DbUtils.GetString(dt.Rows[0]["URL"]);
                    res.Appkey = DbUtils.GetString(dt.Rows[0]["APPKEY"]);
                    res.Appsecret = DbUtils.GetString(dt.Rows[0]["APPSECRET"]);
                    res.Val1 = DbUtils.GetString(dt.Rows[0]["VAL1"]);//POS机编号
                    res.Val2 = DbUtils.GetString(dt.Rows[0]["VAL2"]);//商户标识
                    res.Val3 = DbUtils.GetString(dt.Rows[0]["VAL3"]);//门店号
                    res.Val4 = DbUtils.GetString(dt.Rows[0]["VAL4"]);//终端号
                    res.Val5 = DbUtils.GetString(dt.Rows[0]["VAL5"]);//access_token
                    res.Val6 = DbUtils.GetString(dt.Rows[0]["VAL6"]);//access_token写入时间
                }
                else
                {
                    // On any failure res stays null and msg holds the reason, so callers must
                    // check the return value before using res.
                    msg = "此接口参数未定义";
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                msg = "查询接口参数异常:" + ex.Message;
                LogHelper.Info(msg + ":" + ex.Message, "");
                return false;
            }
        }

        /// <summary>
        /// 下载token数据库值
        /// </summary>
        /// <param name="appkey"></param>
        /// <param name="res"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool GetTokenForDB(string appkey, out InterfaceParam res, out string msg)
        {
            msg = string.Empty;
            res = null;
            StringBuilder strSql = new StringBuilder();
            try
            {
                object param;
                strSql.Append("select ID,NAME,APPKEY,APPSECRET,URL,VAL1,VAL2,VAL3,VAL4,VAL5,VAL6 from POS_INTERFACE WHERE ID=:ID ");
                strSql.Append(" AND APPKEY=:APPKEY ");

                param = new
                {
                    ID = 13,
                    APPKEY = appkey                 
                };
                DataTable dt = DbHelper.SelectAll(strSql.ToString(), param);

                if (dt != null && dt.Rows.Count > 0)
                {
                    res = new InterfaceParam();
                    res.Id = DbUtils.GetInt(dt.Rows[0]["ID"]);
                    res.Name = DbUtils.GetString(dt.Rows[0]["NAME"]);
                    res.Url = DbUtils.GetString(dt.Rows[0]["URL"]);
                    res.Appkey = DbUtils.GetString(dt.Rows[0]["APPKEY"]);
                    res.Appsecret = DbUtils.GetString(dt.Rows[0]["APPSECRET"]);
                    res.Val1 = DbUtils.GetString(dt.Rows[0]["VAL1"]);//POS机编号
                    res.Val2 = DbUtils.GetString(dt.Rows[0]["VAL2"]);//商户标识
                    res.Val3 = DbUtils.GetString(dt.Rows[0]["VAL3"]);//门店号
                    res.Val4 = DbUtils.GetString(dt.Rows[0]["VAL4"]);//终端号+默认门店编号
                    // Kept in a local and copied to res.Val5 only after the freshness check below,
                    // so a stale token leaves Val5 null while the method still returns true.
                    string val5= DbUtils.GetString(dt.Rows[0]["VAL5"]);//access_token
                    res.Val6 = DbUtils.GetString(dt.Rows[0]["VAL6"]);//access_token写入时间

                    DateTimeFormatInfo dtFormat = new DateTimeFormatInfo();
                    dtFormat.ShortDatePattern = "yyyy-MM-dd HH:mm:ss";
                    // Cut-off is one hour before now in local time, the same clock SaveTokenForDB
                    // uses when it writes VAL6.
                    DateTime curDate = DateTime.Now.AddHours(-1);
                    DateTime valDate;
                    try
                    {
                        valDate = Convert.ToDateTime(res.Val6, dtFormat);

                    }
                    catch (Exception)
                    {
                        // An unparseable VAL6, such as an empty string, is treated as exactly the
                        // cut-off, which the strict comparison below rejects, so the token is
                        // dropped.
                        valDate = curDate;
                    }

                    // Example: at 10:00 the cut-off is 09:00; a token written at 09:30 is
                    // returned, but one written at 08:45 is not.
                    if (!string.IsNullOrEmpty(val5) && DateTime.Compare(valDate, curDate) > 0)
                    {
                        res.Val5 = val5;
                    }
                }
                else
                {
                    msg = "此接口参数未定义";
                    return false;
                }
                return true;

            }
            catch (Exception ex)
            {
                // Unlike GetInterfaceParam, this failure is not logged.
                msg = "查询接口参数异常:" + ex.Message;

                return false;
            }
        }

        /// <summary>
        /// 保存token数据库值
        /// </summary>
        /// <param name="appkey"></param>
        /// <param name="token"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool SaveTokenForDB(string appkey, string token, out string msg)
        {
            msg = string.Empty;
            StringBuilder strSql = new StringBuilder();
            try
            {
                object param;

                // Overwrites any earlier token, so only the latest one is kept.
                strSql.Append(" update POS_INTERFACE set VAL5=:VAL5,VAL6=:VAL6 ");
                strSql.Append(" WHERE ID=:ID AND APPKEY=:APPKEY");

                param = new
                {
                    ID = 13,
                    APPKEY = appkey,
                    VAL5 = token,
                    VAL6 = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")

                };
                int result = DbHelper.InsertOrUpdateSqlWithTran(strSql.ToString(), param);

                // Zero affected rows, as when no row has ID 13 and this app key, also returns
                // false but leaves msg empty.
                if (result != 1)
                {
                    return false;
                }

               
            }
            catch (Exception ex)
            {
                msg = "接口参数更新异常:" + ex.Message;
                return false;
            }

            return true;


        }

        
        /// <summary>
        /// 保存支付信息
        /// </summary>
        /// <param name="req">订单信息</param>
        /// <param name="res">返回信息</param>
        /// <param name="msgInfo">数据信息</param>
        /// <returns>操作结果，成功返回true，操作返回false</returns>
        public static bool SavePaymentDetail(P_Innner_Request req, R_Innner_Resp res, out MsgInfo msgInfo)
        {
            msgInfo = null;
            // The default is written onto the caller's request object, so the caller still sees it
            // after this method returns.
            if (string.IsNullOrEmpty(req.SkfsType))
            {
                req.SkfsType = ((int)DicStatusTongJi.ThirdPartyPos).ToString();//默认第三方支付
            }
            P_PosO2OPay reqO2Opay = new P_PosO2OPay();
            reqO2Opay.Orderno = req.OrderNo;
            reqO2Opay.PayCode = req.Skfs;
            reqO2Opay.PosId = req.Sktno;
            reqO2Opay.PayType = req.SkfsType;
            reqO2Opay.ReceiptNo = req.Jlbh;
            reqO2Opay.AppType = req.TradeType;
            reqO2Opay.BuyerCode = req.BuyerCode;            
            // A fresh 32-hex-digit id without hyphens is made on every call, so saving the same
            // payment twice yields two different Guid values.
            reqO2Opay.Guid = Guid.NewGuid().ToString("N");

            // ActTotalFee must parse as an int: null or non-numeric input throws out of this
            // method because nothing here catches it. Coupon fees start at 0 and are replaced only
            // when a value is supplied.
            R_PosO2OPay respO2Opay = new R_PosO2OPay()
            {
                actTotalFee = int.Parse(res.ActTotalFee),
                transactionId = res.TransactionId,
                outTradeNo = res.OutTradeNo,
                couponFee = 0,
                couponFee_Shop = 0,
                outRefundNo=req.RefundNo,
                param1=res.ChannelTradeNo
            };

            if (!string.IsNullOrEmpty(res.CouponFee))
            {
                respO2Opay.couponFee = int.Parse(res.CouponFee);
            }
            if (!string.IsNullOrEmpty(res.CouponFee_Shop))
            {
                respO2Opay.couponFee_Shop = int.Parse(res.CouponFee_Shop);
            }

            // msgInfo starts null and is passed by ref so SavePayment_o2o can fill it.
            bool succFlg = CommonProc.CommonProc.SavePayment_o2o(reqO2Opay, respO2Opay, ref msgInfo);


            if (!succFlg)
            {
                LogHelper.Info("SavePayment_o2o失败：" + req.OrderNo + ":" + msgInfo, "");
                // Logged first and then cleared, so a caller never receives msgInfo on failure.
                msgInfo = null;
            }

            return succFlg;
        }

        /// <summary>
        /// 保存支付信息
        /// </summary>
        /// <param name="tradeType"></param>
        /// <param name="channelType"></param>
        /// <param name="payCode"></param>
        /// <param name="sktno"></param>
        /// <param name="jlbh"></param>
        /// <param name="orderNo"></param>
        /// <param name="res"></param>
        /// <param name="msgInfo"></param>
        /// <returns></returns>
        public static bool SavePaymentDetail(string tradeType, string channelType, string payCode, string sktno, string jlbh, string orderNo, R_Innner_Resp res, out MsgInfo msgInfo)
        {
            msgInfo = null;
            P_PosO2OPay reqO2Opay = new P_PosO2OPay();
            reqO2Opay.Orderno = orderNo;
            reqO2Opay.PayCode = payCode;
            reqO2Opay.PosId = sktno;
            // Unlike the other overload, PayType is left empty rather than defaulted, BuyerCode
            // takes the channel type, and no refund number or channel trade number is set.
            reqO2Opay.PayType = "";
            // ToString on a string returns the same text; a null jlbh throws
            // NullReferenceException here.
            reqO2Opay.ReceiptNo = jlbh.ToString();
            reqO2Opay.AppType = tradeType;
            reqO2Opay.BuyerCode = channelType;
            reqO2Opay.Guid = Guid.NewGuid().ToString("N");
            // Same parsing rules as the other overload: empty coupon fees become 0 and a bad
            // ActTotalFee throws.
            R_PosO2OPay respO2Opay = new R_PosO2OPay()
            {
                actTotalFee = int.Parse(res.ActTotalFee),
                couponFee = string.IsNullOrEmpty(res.CouponFee) ? 0 : int.Parse(res.CouponFee),
                couponFee_Shop = string.IsNullOrEmpty(res.CouponFee_Shop) ? 0 : int.Parse(res.CouponFee_Shop),
                transactionId = res.TransactionId,
                outTradeNo = res.OutTradeNo
            };
            bool succFlg = CommonProc.CommonProc.SavePayment_o2o(reqO2Opay, respO2Opay, ref msgInfo);

            if (!succFlg)
            {
                LogHelper.Info("SavePayment_o2o失败：" + orderNo + ":" + msgInfo, "");
                msgInfo = null;
            }

            return succFlg;
        }



    }
}
