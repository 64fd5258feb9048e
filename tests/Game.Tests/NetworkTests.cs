/*
 * Tests of the client's MessageHandler and CWebService against the game server that ServerTest
 * runs in-process: a GetPlayer then CreatePlayer round trip, the routing of a server error code
 * either to the listener or to the error dialog, and the byte layout of an encrypted post body.
 * Each test begins with StartClient, which resets the client and points it at the server. Replies
 * come over HTTP, so every wait goes through RunUntil, stepping frames until a delegate has set a
 * captured local.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Game;
using WebService;
using Xunit;

namespace Game.Tests
{
    public class NetworkTests : ServerTest
    {
        /// <summary>
        /// "net-" plus 32 hex digits gives each call a user name no earlier run has used, so Login
        /// makes a new guest account.
        /// </summary>
        static string NewUser()
        {
            return "net-" + Guid.NewGuid().ToString("N");
        }

        [Fact]
        public void GetPlayerReplyLandsInTheMessageForANewAndACreatedPlayer()
        {
            StartClient();
            int account = Login(NewUser());
            MessageHandler handler = GameApp.Instance.MsgHandler;
            GetPlayerMsg entered = null;
            // Assigning OnPlayerEnter replaces any earlier handler, and entered stays null until a
            // reply arrives.
            handler.Listener.OnPlayerEnter = delegate(WebMsg msg) { entered = msg as GetPlayerMsg; };

            handler.GetPlayer(0);
            Assert.True(RunUntil(delegate() { return entered != null; }));
            Assert.Equal(ErrorCode.OK, entered.ErrorCode);
            // A guest that has just logged in has no player yet, but the reply still carries the
            // account id and fills SelfData.Account.
            Assert.False(entered.m_Exists);
            Assert.Equal(account, entered.m_ID);
            Assert.Equal(account, GameApp.Instance.SelfData.Account);

            // A successful creation fetches the player again and reports it through OnPlayerEnter.
            entered = null;
            // Appending the account keeps the name different on every run.
            string name = "勇者" + account;
            handler.CreatePlayer(name, 1, GameApp.Instance.PlayerInitType);
            Assert.True(RunUntil(delegate() { return entered != null; }));
            Assert.Equal(ErrorCode.OK, entered.ErrorCode);
            Assert.True(entered.m_Exists);
            Assert.Equal(name, GameApp.Instance.SelfData.Name);
            Assert.Equal(account, GameApp.Instance.SelfData.Account);
            Assert.Equal(1, GameApp.Instance.SelfData.BornType);
        }

        [Fact]
        public void ServerErrorCodeGoesToTheListenerWithHandleErrorByCallbackElseToTheDialog()
        {
            StartClient();
            MessageHandler handler = GameApp.Instance.MsgHandler;
            List<GetPlayerMsg> entered = new List<GetPlayerMsg>();
            handler.Listener.OnPlayerEnter = delegate(WebMsg msg) { entered.Add(msg as GetPlayerMsg); };
            int dialogButtons = 0;
            // The hook only records how many button callbacks the dialog would get, and it shows
            // nothing.
            handler.ShowErrorDialog = delegate(UIMessageBoxInfo info, Action[] callbacks)
            {
                dialogButtons = callbacks.Length;
                return null;
            };

            // No login yet: the server answers errorcode 3 (session).
            handler.HandleErrorByCallback = true;
            // This test never calls Login, which is why the server answers with the session error.
            handler.GetPlayer(0);
            Assert.True(RunUntil(delegate() { return entered.Count > 0; }));
            Assert.Equal(ErrorCode.Session, entered[0].ErrorCode);
            Assert.Equal(0, dialogButtons);

            // Without the flag the listener stays silent and a session failure offers only the way
            // back to login.
            handler.HandleErrorByCallback = false;
            handler.GetPlayer(0);
            // The listener is not called here, so the wait is on the dialog hook, and
            // Assert.Single below shows the listener got only the first reply.
            Assert.True(RunUntil(delegate() { return dialogButtons > 0; }));
            Assert.Equal(1, dialogButtons);
            Assert.Single(entered);
        }

        [Fact]
        public void ByteDataBodyDecodesToTheJsonItCarries()
        {
            string json = "{\"name\":\"勇者\",\"type\":1}";
            byte[] body = Encoding.UTF8.GetBytes(json);
            // EncryptPostData replaces the array it is given by ref, so the clone keeps the plain
            // body for the comparisons.
            byte[] data = (byte[])body.Clone();
            CWebService.EncryptPostData(ref data);

            string hex = Encoding.ASCII.GetString(data);
            // The result is ASCII hex of 18 header bytes followed by the body, two characters per
            // byte; this 26-byte body gives (18 + 26) * 2 = 88 characters.
            Assert.Equal((18 + body.Length) * 2, hex.Length);
            byte[] bytes = Convert.FromHexString(hex);
            // Convert.ToHexString writes uppercase, so this round trip also requires uppercase
            // hex.
            Assert.Equal(hex, Convert.ToHexString(bytes));
            Assert.InRange(bytes[0], 0, 15);
            Assert.Equal(0, bytes[1]);
            byte[] sent = new byte[body.Length];
            // The body follows the header unchanged.
            Array.Copy(bytes, 18, sent, 0, sent.Length);
            Assert.Equal(json, Encoding.UTF8.GetString(sent));
            byte[] md5 = new byte[16];
            // Header bytes 2 to 17 are the MD5 of the body.
            Array.Copy(bytes, 2, md5, 0, 16);
            Assert.Equal(MD5.HashData(sent), md5);

            // Release mode sends that body as "byte_data": the server reads the user from it.
            StartClient();
            CWebService.DebugParam = false;
            Login(NewUser());
        }
    }
}
