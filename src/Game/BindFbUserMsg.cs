/*
 * Sends a user id and access token to "login/bindFbUser" and reads back a success flag and
 * message. Serialize only writes the request; its read branch is empty. The reply fields are
 * filled in Read, which takes a CJsonValue.
 */
using GLib;
using Game;

namespace Game
{
    public class BindFbUserMsg : WebMsg
    {
        public string userId = string.Empty;
        public string accessToken = string.Empty;
        public bool result;
        public string error = string.Empty;
        public BindFbUserMsg() : base("login/bindFbUser") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                // The request key is "fbUserId", not the field name userId.
                serializer.Serialize("fbUserId", ref userId);
                serializer.Serialize("accessToken", ref accessToken);
            }
            else
            {

            }
            return true;
        }

        public override bool UseJsonValue { get {return true;} }
        
        public override bool Read(CJsonValue value)
        {
            // An absent "result" defaults to false and an absent "msg" to empty, so an incomplete
            // reply reads as a failure.
            result = value.Get<bool>("result",false);
            error = value.Get<string>("msg",string.Empty);
            return true;
        }
    }
}
