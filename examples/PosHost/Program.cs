// The host's part and no more: reads one JSON request (P_Innner_Request's JSON names) from the file
// named by the argument, or from standard input, and calls the plug-in's entry point.
using System;
using System.IO;
using CommonService.PubData;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RalroTor.Proc;

namespace PosHost
{
    public class Program
    {
        public static int Main(string[] args)
        {
            string json = args.Length > 0 ? File.ReadAllText(args[0]) : Console.In.ReadToEnd();
            object resObj;
            MsgInfo msgInfo;
            if (PosProc.General(JObject.Parse(json), out resObj, out msgInfo))
            {
                Console.WriteLine(JsonConvert.SerializeObject(resObj, Formatting.Indented));
                return 0;
            }
            Console.WriteLine(msgInfo);
            return 1;
        }
    }
}
