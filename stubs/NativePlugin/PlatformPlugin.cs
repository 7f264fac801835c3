// Stand-in for the phone's native plugin (the Java class PlatformModel calls through AndroidJavaClass):
// it answers each JSON message as the phone would, later, through SendMessage(receiver, "RcvJson", json).
// Purchases are always unpaid (only a test's own call may set otherwise), an ad is watched to its end,
// a rating is not given.
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace NativePlugin
{
    public static class PlatformPlugin
    {
        static string receiver;

        // Set only by a test's own call: the store then answers a purchase as paid.
        public static bool paid;

        // Handles every AndroidJavaClass the game names; answers go to the scene object named receiver.
        public static void Install(string receiverName)
        {
            receiver = receiverName;
            AndroidJavaClass.Register("*", (method, args) => JsonMessage((string)args[0]));
        }

        static void JsonMessage(string json)
        {
            JObject msg = JObject.Parse(json);
            JObject answer = new JObject();
            answer["Type"] = msg["Type"];
            switch ((string)msg["Type"])
            {
                case "InitPurchase":
                    answer["Result"] = true;
                    break;
                case "Purchase":
                    answer["Id"] = msg["Id"];
                    answer["Result"] = paid;
                    answer["Code"] = paid ? 0 : 1;
                    answer["Msg"] = paid ? "支付成功" : "未支付";
                    break;
                case "ShowAd":
                    answer["Id"] = msg["Id"];
                    answer["Result"] = true;
                    answer["Msg"] = "广告已看完";
                    break;
                case "Appraise":
                    answer["Result"] = false;
                    answer["Msg"] = "尚未评价";
                    break;
                default:
                    return;
            }
            Debug.Log("[Native] " + json + " -> " + answer.ToString(Newtonsoft.Json.Formatting.None));
            // The phone answers after the call returns, on the game's next frame.
            SynchronizationContext.Current.Post(_ => GameObject.Find(receiver)?.SendMessage("RcvJson", answer.ToString()), null);
        }
    }
}
