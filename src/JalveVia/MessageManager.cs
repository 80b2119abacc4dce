// MessageManager: makes the typed request messages (Msg*Req) and reads typed replies. A request's
// func comes from its class name: "Msg" and "Req" are dropped and the first letter lowered
// (MsgTouchGetLBRankReq is "touchGetLBRank"), which gives the names in MessageDefinition. Its _rqid
// is taken from the same counter as MessageHelperBase's bodies, so the two kinds of request never
// share an id. InitMessages checks the request types of the phone (JalveVia.Mobile) or TV
// (JalveVia.Screen) set and warns about any func the server does not define.
using System;
using System.Collections.Generic;
using System.Reflection;
using LitJson;
using UnityEngine;

namespace JalveVia
{
    public class MessageManager : Singleton<MessageManager>
    {
        private const string MOBILE_NAMESPACE = "JalveVia.Mobile";
        private const string SCREEN_NAMESPACE = "JalveVia.Screen";

        private MessageManager()
        {
        }

        public static string GetFuncName(Type type)
        {
            string name = type.Name;
            if (name.StartsWith("Msg"))
            {
                name = name.Substring(3);
            }
            if (name.EndsWith("Req"))
            {
                name = name.Substring(0, name.Length - 3);
            }
            if (name.Length == 0)
            {
                return name;
            }
            return char.ToLowerInvariant(name[0]) + name.Substring(1);
        }

        public T Create<T>() where T : MessageBase, new()
        {
            T msg = new T();
            msg.func = GetFuncName(typeof(T));
            MessageSend send = msg as MessageSend;
            if (send != null)
            {
                send._rqid = (int)MessageHelperBase.GetMessageBodyBase(msg.func)[MessageHelperBase.RQID];
            }
            return msg;
        }

        /// <summary>
        /// Keys without a field in T (such as "__SEND_TIME__") are skipped.
        /// </summary>
        public T Deserialize<T>(string json)
        {
            JsonReader reader = new JsonReader(json);
            reader.SkipNonMembers = true;
            return JsonMapper.ToObject<T>(reader);
        }

        public void InitMessages(bool isMobile)
        {
            string messageNamespace = isMobile ? MOBILE_NAMESPACE : SCREEN_NAMESPACE;
            HashSet<string> knownFuncs = new HashSet<string>();
            foreach (FieldInfo field in typeof(MessageDefinition).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.IsLiteral && field.FieldType == typeof(string))
                {
                    knownFuncs.Add((string)field.GetRawConstantValue());
                }
            }

            int count = 0;
            foreach (Type type in typeof(MessageManager).Assembly.GetTypes())
            {
                if (type.Namespace != messageNamespace || type.IsAbstract || !typeof(MessageSend).IsAssignableFrom(type))
                {
                    continue;
                }
                string func = GetFuncName(type);
                if (!knownFuncs.Contains(func))
                {
                    Debug.LogWarning("message [" + type.FullName + "] has func [" + func + "] unknown to MessageDefinition");
                }
                count++;
            }
            Debug.Log(count + " request messages in " + messageNamespace);
        }
    }
}
