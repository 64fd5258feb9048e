/*
 * Holds the result of a web service request. The response text is parsed both into a CJsonValue
 * and a JSONObject, alongside an error string and the caller's userData. Every error check is
 * derived from the error string alone, and an empty string means success.
 */
using UnityEngine;
using MiniJSON;
using WebProtocol;
namespace WebService
{
    public class CWebServiceResult
    {
        private string m_error = string.Empty;
        private CJsonValue m_jsonValue;
        private JSONObject m_jsonObject;
        private object[] m_userData;
        private byte[] m_binaryData;

        public string Error
        {
            get { return m_error; }
        }
        public CJsonValue jsonValue
        {
            get { return m_jsonValue; }
        }
        public JSONObject jsonObject
        {
            get { return m_jsonObject; }
        }
        public object[] userData
        {
            get { return m_userData; }
        }

        public byte[] binaryData
        {
            get { return m_binaryData; }
        }

        public CWebServiceResult(string sJson, string error, params object[] userData)
        {
            // This constructor passes null byte data, so binaryData is null for every result built
            // here.
            _Create(new CJsonValue(sJson), null, new JSONObject(sJson), userData);
            m_error = error;
        }

        private void _Create(CJsonValue jsonValue, byte[] byteData, JSONObject jso, params object[] userData)
        {
            m_jsonValue = jsonValue != null ? jsonValue : new CJsonValue();
            m_jsonObject = jso;
            m_userData = userData;
            m_binaryData = byteData;
        }

        public bool IsTimeoutOrNoConnection { get { return IsTimeout || IsNoConnection; } }

        /// <summary>
        /// Matched by exact text, so these strings must equal the ones the request layer reports,
        /// such as "Disconnected from internet" when it is offline.
        /// </summary>
        public bool IsTimeout { get { return IsError && m_error == "Timeout"; } }

        public bool IsNoConnection { get { return IsError && m_error == "Disconnected from internet"; } }

        public bool IsError { get { return !string.IsNullOrEmpty(m_error); } }

        public override string ToString()
        {
            return string.Format("JSON={0},Error={1}\nUserData=[{2}]", m_jsonValue, m_error, m_userData);
        }
    }
}
