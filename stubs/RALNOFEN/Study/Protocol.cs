// Stand-in for the helper library: a study protocol, sessions of elements read from JSON.
using System;
using System.Collections.Generic;
using System.Linq;
using LightJson;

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

    /// <summary>
    /// {"protocolKey": optional, "sessions": [{"id": 1, "elements": [{"id": 1, "Type": "<FullName of a
    /// SessionElement type>", ...its own values}]}]}
    /// </summary>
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

    /// <summary>One step of a session; the app's element types override Deserialize and Execute.</summary>
    public class SessionElement
    {
        public int id;

        public virtual void Deserialize(JsonObject data)
        {
        }

        public virtual void Execute(bool resuming)
        {
        }

        /// <summary>Builds the element of the type named by "Type", found in any loaded assembly.</summary>
        public static SessionElement Create(JsonObject data)
        {
            string typeName = data["Type"].AsString;
            Type type = AppDomain.CurrentDomain.GetAssemblies()
                .Select(assembly => assembly.GetType(typeName))
                .FirstOrDefault(found => found != null)
                ?? throw new ArgumentException($"Unknown session element type \"{typeName}\"");

            SessionElement element = (SessionElement)Activator.CreateInstance(type);
            element.id = data["id"].AsInteger;
            element.Deserialize(data);
            return element;
        }
    }
}
