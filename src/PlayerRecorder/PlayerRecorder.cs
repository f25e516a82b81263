using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

// These classes are for recording player states such as position and animation state.
namespace PlayerRecorder
{
    [System.Serializable]
    public class Session
    {
        /// <summary>
        /// Default sessions come from the shipped records file. Load() marks them, and Save()
        /// strips them before writing, so they never reach the player's file.
        /// </summary>
        public bool Default;        // If a session is marked as Default, it will be removed when its group is saved
        public int BikeIndex;       // which bike are we on (if there's more than 1)
        public float StartTime;     // when did this start?
        public float RecordInterval = 0.5f;     // seconds between each state record
        public string GroupName;                // the name of the group that this session belongs to
        public List<PlayerState> States = new List<PlayerState>();  // the states that have been dumped in this session
        /// <summary>
        /// Not serialized, since XmlSerializer writes only public members. Sessions read from a
        /// file always have a null Recorder.
        /// </summary>
        private IPlayerRecorder recorder;                           // the recorder that dumped this session

        /// <summary>
        /// XmlSerializer needs a parameterless constructor to rebuild sessions on load.
        /// </summary>
        public Session() { }
        public Session( string groupName, IPlayerRecorder _recorder )
        {
            GroupName = groupName;
            recorder = _recorder;
        }
        /// <summary>
        /// XmlIgnore keeps XmlSerializer from writing this, so it is zero on any loaded session.
        /// </summary>
        [XmlIgnore]
        public float LastRecordTime { get; private set; }   // the last game time that this session dumped a state
        public IPlayerRecorder Recorder
        {
            get
            {
                return recorder;
            }
        }
        public void RecordState( PlayerState state )
        {
            // Timestamps are relative to the start of the session, not to game time.
            state.TimeStamp = Time.time - StartTime;
            States.Add(state);
            LastRecordTime = Time.time;
        }
        public PlayerState GetStateAtIndex(int index)
        {
            // At least one state must exist. With an empty list the clamp still yields 0 and the
            // indexer throws.
            index = Mathf.Clamp(index, 0, States.Count-1);
            return States[index];
        }
        public PlayerState GetCurrentStateAtTime( float time )
        {
            // The index assumes states are RecordInterval apart. For example, time 1.2 with
            // interval 0.5 gives 2.4, which floors to index 2.
            int index = Mathf.FloorToInt(time / RecordInterval);
            index = Mathf.Clamp(index, 0, States.Count - 1);
            return States[index];
        }
        public PlayerState GetNextStateAtTime( float time )
        {
            // Rounds up to the record after the time. For example, 1.2 / 0.5 = 2.4 gives index 3.
            // An exact multiple such as 1.0 gives the same index as GetCurrentStateAtTime.
            int index = Mathf.CeilToInt(time / RecordInterval);
            index = Mathf.Clamp(index, 0, States.Count - 1);
            return States[index];
        }
    }

    // Sessions are sets of recorded player states
    // Groups contain multiple sessions ("data sets").
    [System.Serializable]
    public class Group
    {
        /// <summary>
        /// Taken from PlayerRecordManager.Version when the group is created in memory.
        /// </summary>
        public int Version;                             // The version of PlayerRecordManager
        public string Name;                             // What's this group's name?
        public List<Session> Sessions = new List<Session>();    // Each session is a player record
        public List<string> metaIntegerKeys = new List<string>();  // Key names of integer metadata
        public List<int> metaIntegerValues = new List<int>();      // What the values are, corresponding to the key names
        public List<string> metaFloatKeys = new List<string>();  // Key names of float metadata
        public List<float> metaFloatValues = new List<float>();      // What the values are, corresponding to the key names
        private Dictionary<string, int> metaIntegers = new Dictionary<string, int>();
        private Dictionary<string, float> metaFloats = new Dictionary<string, float>();

        public Group() { }

        /// <summary>
        /// Call before serializing. The lists are cleared first, so they always mirror the
        /// dictionaries exactly.
        /// </summary>
        public void SaveMetadata()
        {
            // The XML serializer won't accept dictionaries, so the contents of the
            // two dictionaries are saved into parallel lists of keys and values, so the
            // dictionaries can be rebuilt later.
            metaFloatKeys.Clear();
            metaFloatValues.Clear();
            metaIntegerKeys.Clear();
            metaIntegerValues.Clear();
            foreach (KeyValuePair<string, int> kp in metaIntegers)
            {
                metaIntegerKeys.Add (kp.Key);
                metaIntegerValues.Add (kp.Value);
            }
            foreach (KeyValuePair<string, float> kp in metaFloats)
            {
                metaFloatKeys.Add( kp.Key );
                metaFloatValues.Add( kp.Value );
            }
        }

        /// <summary>
        /// Call after deserializing. Every value list must be at least as long as its key list.
        /// </summary>
        public void LoadMetadata()
        {
            metaFloats.Clear();
            metaIntegers.Clear();


            // Restore the states of metaIntegers and metaFloats based on
            // the keys and values that have been deserialized.
            for (int i = 0; i < metaIntegerKeys.Count; i ++)
            {
                // Assignment rather than Add, so a key listed twice keeps its later value. Because
                // Load appends the player's file after the shipped one, the player's values win.
                metaIntegers[metaIntegerKeys[i]] = metaIntegerValues[i];
            }

            for (int i = 0; i < metaFloatKeys.Count; i ++)
            {
                metaFloats[metaFloatKeys[i]] = metaFloatValues[i];
            }
        }

        public void SetMetadata(string keyname, int val)
        {
            metaIntegers[keyname] = val;
        }

        public void SetMetadata(string keyname, float val)
        {
            metaFloats[keyname] = val;
        }

        public int GetMetadataInteger(string keyname, int defaultValue=0)
        {
            int val = defaultValue;
            // TryGetValue overwrites val with 0 on a miss, so the default has to be restored here.
            if (!metaIntegers.TryGetValue(keyname, out val))
                val = defaultValue;
            
            return val;
        }

        public float GetMetadataFloat(string keyname, float defaultValue=0f)
        {
            float val = defaultValue;
            if (!metaFloats.TryGetValue(keyname, out val))
                val = defaultValue;
            
            return val;
        }

        public void MarkSessionsDefault()
        {
            for (int i = 0; i < Sessions.Count; i ++)
            {
                Sessions[i].Default = true;
            }
        }

        public void RemoveDefaultSessions()
        {
            List<int> toRemove = new List<int>();
            for (int i = 0; i < Sessions.Count; i ++)
            {
                if (Sessions[i].Default)
                    toRemove.Add(i);
            }

            // Removing from the highest index down keeps the remaining indices in toRemove valid.
            for (int i = toRemove.Count - 1; i >= 0; i --)
            {
                Sessions.RemoveAt (toRemove[i]);
            }
        }
    };

    // This class manages player records.  It handles starting or resuming recording sessions, and saving them.
    // It's designed to be a singleton MonoBehaviour - it is assigned to PlayerRecordManager.Instance on Awake().
    public class PlayerRecordManager : MonoBehaviour
    {
        public static PlayerRecordManager Instance;
        /// <summary>
        /// Stamped on every newly created group, so files written by older layouts can be told
        /// apart.
        /// </summary>
        public static int Version = 2;  // This will need changed if you change the structure of any of these data objects, and if you need to maintain backwards compatibility.
        /// <summary>
        /// Once a group holds more than this many sessions, the oldest (the front of the list) are
        /// dropped.
        /// </summary>
        public int GroupSessionLimit = 10;

        private Dictionary<string, Group> groups = new Dictionary<string, Group>();       // The recorded groups
        /// <summary>
        /// These sessions are not in any group until EndRecording, so Save() does not write them.
        /// </summary>
        private List<Session> activeSessions = new List<Session>();                       // Which recorders are currently being dumped to?

        public Group GetOrCreateGroup( string groupName )
        {
            // If there are no saved group matching groupName, then create one.  Either way, return the group to the caller.
            Group ret = null;
            groups.TryGetValue(groupName, out ret);
            // Also replaces a group stored under this name as null.
            if (ret == null)
            {
                ret = new Group();
                ret.Version = Version;
                ret.Name = groupName;
                groups.Add (groupName, ret);
            }
            return ret;
        }
        public Group GetGroup( string groupName )
        {
            // The return will be null if no matching group was found.
            Group result = null;
            groups.TryGetValue(groupName, out result);
            return result;
        }
        public Session BeginRecording( IPlayerRecorder recorder, string groupName )
        {
            // Start recording something new!  The session is added to its group when recording ends.
            Session session = new Session(groupName,recorder);
            session.StartTime = Time.time;
            activeSessions.Add(session);
            return session;
        }

        public void EndRecording (Session session, bool keep=true)
        {
            // Stop recording something!  First add one last state record, then remove from activeSessions.
            // If "keep" is false, then this session will be discarded.  Otherwise it'll be added to
            // its corresponding group.

            session.RecordState(session.Recorder.Record());
            activeSessions.Remove(session);
            if (keep == false)
                return;

            // + we should keep it!
            Group group = null;
            // Same creation rule as GetOrCreateGroup.
            if (!groups.TryGetValue(session.GroupName, out group))
            {
                group = new Group();
                group.Version = Version;
                group.Name = session.GroupName;
                groups.Add (session.GroupName, group);
            }

            group.Sessions.Add(session);
            while (group.Sessions.Count > GroupSessionLimit)
                group.Sessions.RemoveAt(0);

        }

        public void Save()
        {
            Save("bicyclism.playerrecords");
        }
        public void Save(string fileName)
        {
            // XmlSerializer doesn't serialize dictionaries, so the groups dictionary is copied into a new List<Group>.

            foreach (Group group in groups.Values)
            {
                // This removes the shipped sessions from memory as well as from the file. After a
                // save, only the player's own sessions remain until the next Load().
                group.RemoveDefaultSessions();
                // Must run before serializing, so the key and value lists match the dictionaries.
                group.SaveMetadata();
            }

            string filePath = Application.persistentDataPath;
            string statePath = Path.Combine(filePath,fileName);

            try
            {
                // FileMode.Create truncates any existing file, so the whole file is rewritten each
                // time.
                using FileStream stream = new FileStream(statePath, FileMode.Create);
                XmlSerializer serializer = new XmlSerializer(typeof(List<Group>));
                List<Group> serializer_list = new List<Group>(groups.Values);
                serializer.Serialize(stream, serializer_list);
            }
            catch (System.Exception e)
            {
                Debug.Log("Failed to save player records to " + statePath);
                Debug.Log(e.Message);
            }
        }
        public void Load()
        {
            // The order matters. First the shipped records load from streaming assets and are
            // marked Default. Then the player's file is merged on top, so its sessions stay
            // non-default. Metadata is rebuilt last, over the merged lists.
            groups.Clear();
            Load("bicyclism.playerrecords", Application.streamingAssetsPath);

            foreach (Group group in groups.Values) {
                group.MarkSessionsDefault();
            }

            Load("bicyclism.playerrecords");

            foreach (Group group in groups.Values)
            {
                group.LoadMetadata();
            }


        }
        public void Load(string fileName)
        {
            Load(fileName, Application.persistentDataPath);
        }
        /// <summary>
        /// Merges into groups rather than replacing them. A missing or unreadable file is logged
        /// and leaves groups unchanged.
        /// </summary>
        public void Load(string fileName, string filePath)
        {
            // See Save() above.
            string basePath = filePath;
            string fullPath = Path.Combine (basePath, fileName);

            XmlSerializer deserializer = null;
            List<Group> deserializer_list = null;
            FileStream stream = null;
            try
            {
                stream = new FileStream(fullPath, FileMode.Open);
                deserializer = new XmlSerializer(typeof(List<Group>));
                XmlReaderSettings settings = new XmlReaderSettings();
                // Files containing a DTD are rejected, and no external resources are fetched while
                // reading.
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                deserializer_list = deserializer.Deserialize(XmlReader.Create(stream, settings)) as List<Group>;
                for (int i = 0; i < deserializer_list.Count; i ++)
                {
                    // For a name that already exists, the sessions and metadata lists are
                    // appended. The deserialized group object itself is then dropped.
                    if (groups.ContainsKey(deserializer_list[i].Name))
                    {
                        Group g = groups[deserializer_list[i].Name];
                        g.Sessions.AddRange (deserializer_list[i].Sessions);
                        g.metaIntegerKeys.AddRange (deserializer_list[i].metaIntegerKeys);
                        g.metaIntegerValues.AddRange (deserializer_list[i].metaIntegerValues);
                        g.metaFloatKeys.AddRange (deserializer_list[i].metaFloatKeys);
                        g.metaFloatValues.AddRange (deserializer_list[i].metaFloatValues);
                    }
                    else
                    {
                        groups.Add (deserializer_list[i].Name, deserializer_list[i]);
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.Log("Couldn't open player record file at " + fullPath);
                Debug.Log(e.Message);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }


        private void Awake()
        {
            // Records are loaded before Instance is set, so other scripts see the manager only
            // once its data is in place.
            Load();
            Instance = this;
        }

        private void Update()
        {
            for (var i = 0; i < activeSessions.Count; i++)
            {
                Session session = activeSessions[i];
                if (   session == null // Sometimes the game dies early and sessions contain null elements.
                    || session.Recorder == null) // The game will die if no player recorder, simply skip it
                {
                    continue;
                }
                // Records a snapshot only once more than RecordInterval has passed since the last
                // one. This is checked once per frame, so the real spacing is at least the
                // interval.
                if ( Time.time > session.LastRecordTime + session.RecordInterval )
                {
                    PlayerState state = session.Recorder.Record();
                    session.RecordState(state);
                }
            }
        }
    }
}
