// Stand-in for the host's framework library (CommonService.Utils.Common): only the members that the plug-in calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using CommonService.Utils.Db;

namespace CommonService.Utils.Common
{
    public class JsonHelper
    {
        public static string ToJson(object obj, Formatting formatting)
        {
            return JsonConvert.SerializeObject(obj, formatting);
        }

        /// <summary>
        /// isFilter true leaves the named JSON properties out; false keeps only those.
        /// </summary>
        public static string ToJson(object obj, bool isFilter, string[] properties, Formatting formatting)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.ContractResolver = new FilterResolver(isFilter, properties);
            return JsonConvert.SerializeObject(obj, formatting, settings);
        }

        /// <summary>
        /// Throws when the text is not JSON of type T.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// ignoreError true gives null (default) instead of throwing when the text doesn't parse.
        /// </summary>
        public static T FromJson<T>(string json, bool ignoreError)
        {
            try
            {
                return FromJson<T>(json);
            }
            catch (Exception)
            {
                if (!ignoreError)
                {
                    throw;
                }
                return default(T);
            }
        }

        private class FilterResolver : DefaultContractResolver
        {
            private bool isFilter;
            private string[] properties;

            public FilterResolver(bool isFilter, string[] properties)
            {
                this.isFilter = isFilter;
                this.properties = properties;
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                return base.CreateProperties(type, memberSerialization)
                    .Where(p => properties.Contains(p.PropertyName) != isFilter).ToList();
            }
        }
    }

    public class NetUtils
    {
        private static readonly HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>
        /// POSTs the JSON body. True with the reply's body in resData on a success status; false
        /// with the error text in resData otherwise.
        /// </summary>
        public static bool PostTrans_Json(string url, string data, ref string resData, string authorization)
        {
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
                request.Content = new StringContent(data, Encoding.UTF8, "application/json");
                if (!string.IsNullOrEmpty(authorization))
                {
                    request.Headers.TryAddWithoutValidation("Authorization", authorization);
                }
                using (HttpResponseMessage response = client.Send(request))
                {
                    resData = response.Content.ReadAsStringAsync().Result;
                    if (!response.IsSuccessStatusCode)
                    {
                        resData = (int)response.StatusCode + " " + response.ReasonPhrase + " " + resData;
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                resData = ex.Message;
                return false;
            }
        }
    }

    public class CommonUtils
    {
        /// <summary>
        /// 保存接口日志: status -1 for a request, 1 for its response, linked by tag. A failed write
        /// is logged and does not stop the call.
        /// </summary>
        public static void SaveIntetfaceInfo(string storeId, string orderNo, string interfaceId, string name
            , string request, string response, string memo1, string memo2, int status, string tag)
        {
            try
            {
                DbHelper.InsertOrUpdateSqlWithTran("insert into INTERFACE_LOG (STOREID,ORDERNO,INTERFACEID,NAME,REQUEST,RESPONSE,MEMO1,MEMO2,STATUS,TAG,CREATETIME)"
                    + " values (:STOREID,:ORDERNO,:INTERFACEID,:NAME,:REQUEST,:RESPONSE,:MEMO1,:MEMO2,:STATUS,:TAG,:CREATETIME)",
                    new
                    {
                        STOREID = storeId,
                        ORDERNO = orderNo,
                        INTERFACEID = interfaceId,
                        NAME = name,
                        REQUEST = request,
                        RESPONSE = response,
                        MEMO1 = memo1,
                        MEMO2 = memo2,
                        STATUS = status,
                        TAG = tag,
                        CREATETIME = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                    });
            }
            catch (Exception ex)
            {
                LogHelper.Info("保存接口日志失败：" + ex.Message, "");
            }
        }
    }
}
