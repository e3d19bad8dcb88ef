// Stand-in for the helper library: a study protocol, sessions of elements read from JSON.
using System;
using System.Collections.Generic;
using System.Linq;
using LightJson;
using RALNOFEN.Parameters;

namespace RALNOFEN.Study
{
    public enum ProtocolStatus
    {
        Uninitialized,
        FileLoaded,
        KeyError,
        SessionFinished,
        ProtocolFinished,
        UncaughtEnding
    }

    // {"protocolKey": optional, "sessions": [{"id": 1, "elements": [{"id": 1, "Type": "<SessionElement type>", ...}]}]}
    public class Protocol
    {
        public readonly List<ProtocolSession> sessions;

        public Protocol(JsonObject data)
        {
            sessions = data["sessions"].AsJsonArray.Select(session => new ProtocolSession
            {
                id = session["id"].AsInteger,
                Session = new Session
                {
                    sessionElements = session["elements"].AsJsonArray.Select(element => new SessionElementEntry
                    {
                        id = element["id"].AsInteger,
                        Element = SessionElement.Create(element.AsJsonObject)
                    }).ToList()
                }
            }).ToList();
        }
    }

    public class ProtocolSession
    {
        public int id;
        public Session Session;
    }

    public class Session
    {
        public List<SessionElementEntry> sessionElements;
    }

    public class SessionElementEntry
    {
        public int id;
        public SessionElement Element;
    }

    public class SessionElement
    {
        public int id;

        public virtual void Deserialize(JsonObject data)
        {
        }

        public virtual void Execute(bool resuming)
        {
        }

        public static SessionElement Create(JsonObject data)
        {
            SessionElement element = (SessionElement)Activator.CreateInstance(PropertyGroups.FindType(data["Type"].AsString));
            element.id = data["id"].AsInteger;
            element.Deserialize(data);
            return element;
        }
    }
}
