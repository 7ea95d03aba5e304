/*
 * Saves and restores the state of the PlayMaker FSMs on one game object: each FSM's active state
 * plus its bool, int and string variables. FsmSerializer caches the object's PlayMakerFSM
 * components in Awake and registers itself with GameSerializer in Start. It keeps a second array
 * of SavedFsm records, matched to the components by position; Save refreshes those records in
 * place and Load writes incoming data into them. Load matches each saved record to a component by
 * FSM name, or by array position when the name is empty, stops that FSM, points its start state at
 * the saved state and copies variables by name. StartFSMs is meant to run after Load and restarts
 * the FSMs whose cached state index is valid. SavedFsm and the SavedVariable subclasses are plain
 * data records holding that state.
 */
using HutongGames.PlayMaker;
using System;
using System.Linq;
using UnityEngine;
using FENVIBEX.MoM.Actions;

namespace FENVIBEX.Common
{
    /// <summary>
    /// Once Save has built the cache, index i of _allFsms and index i of _cachedFsms refer to the
    /// same FSM, and the positional matching in Load and StartFSMs depends on that.
    /// </summary>
    public class FsmSerializer : SerializerBase
    {
        //Keep a cached array of the Fsm components that are in this game object
        private PlayMakerFSM[] _allFsms;

        //Keep a cachec array of actively serialized fsms
        private SavedFsm[] _cachedFsms;

        /// <summary>
        /// Awake runs before Start, so the component array already exists when Start registers with
        /// GameSerializer. PlayMakerFSM components added to the object after Awake are never in the
        /// array.
        /// </summary>
        private void Awake()
        {
            _allFsms = GetComponents<PlayMakerFSM>();
        }

        /// <summary>
        /// Registration is skipped when GameSerializer already reports this instance as registered,
        /// so the same component is not added twice.
        /// </summary>
        private void Start()
        {
            //Generate a unique ID for this component
            _fullNamePath = FENVIBEXTools.GetFullName(gameObject);

            //If we did not exist when the game serializer awakened, then we have to register ourselves
            if (!GameSerializer.IsRegistered(this))
            {
                GameSerializer.RegisterFsm(this);
            }
        }

        /// <summary>
        /// Removes this component from GameSerializer's FSM registry.
        /// </summary>
        public override void Unregister()
        {
            GameSerializer.UnregisterFsm(this);
        }

        /// <summary>
        /// Nothing happens while the cache is null. Otherwise only FSMs whose cached record holds a
        /// non-negative active state index are started, so an FSM whose saved state index is -1
        /// stays stopped after Load has stopped it.
        /// </summary>
        public void StartFSMs()
        {
            if (_allFsms == null || _allFsms.Length == 0)
            {
                return;
            }

            for (int i = 0; i < _allFsms.Length; i++)
            {
                if (_allFsms[i] != null &&
                    _allFsms[i].Fsm != null &&
                    _cachedFsms != null &&
                    i >= 0 &&
                    i < _cachedFsms.Length &&
                    _cachedFsms[i].ActiveStateIndex >= 0)
                {
                    _allFsms[i].Fsm.Start();
                }
            }
        }

        /// <summary>
        /// Linear search that returns the first component whose FsmName equals name, or null for a
        /// null or empty name or no match. Load uses it when a saved record carries a name.
        /// </summary>
        public PlayMakerFSM GetPlayMakerFsm(string name)
        {
            if (_allFsms != null && !String.IsNullOrEmpty(name))
            {
                for (int i = 0; i < _allFsms.Length; i++)
                {
                    if (_allFsms[i] != null && _allFsms[i].FsmName == name)
                    {
                        return _allFsms[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// serializedFsms must not be null. If nothing has been saved yet, Save first builds the
        /// cache from the live components so that every matched FSM has a record to write into. A
        /// null entry in serializedFsms is skipped.
        /// </summary>
        public void Load(SavedFsm[] serializedFsms)
        {
            if (_cachedFsms == null)
            {
                _cachedFsms = Save();
            }

            for (int i = 0; i < serializedFsms.Length; i++)
            {
                if (serializedFsms[i] != null)
                {
                    //Get an easy reference to the serialized data
                    SavedFsm toDeserialize = serializedFsms[i];

                    //Most FSM variables do not have names.  We can optioally find the FSMs used by their name, but that will not only require string comparisons, but will create garbage in the process
                    //If we determine the fsm has no name, then we can use that to optionally find the fsms by their index, rather than their name
                    //This can help us avoid string comparisons if the game doesn't need it
                    bool findFsmsByIndex = false;
                    if (String.IsNullOrEmpty(toDeserialize.Name))
                    {
                        findFsmsByIndex = true;
                    }

                    PlayMakerFSM fsmComponent = null;
                    SavedFsm fsmCache = null;
                    if (!findFsmsByIndex)
                    {
                        //Find us the fsm to load from
                        fsmComponent = GetPlayMakerFsm(toDeserialize.Name);

                        //Find us the fsm to cache the loaded data into
                        fsmCache = GetCachedFsm(toDeserialize.Name);
                    }
                    else
                    {
                        // Positional match: an unnamed record at position i goes to the component
                        // at position i. For example, record 2 loads into the third PlayMakerFSM
                        // returned by GetComponents, so the saved array must keep the component
                        // order.
                        fsmComponent = i >= 0 && i < _allFsms.Length ? _allFsms[i] : null;
                        fsmCache = i >= 0 && i < _cachedFsms.Length ? _cachedFsms[i] : null;
                    }

                    // A missing component or cache record only logs an error. That record is
                    // skipped and the remaining records still load.
                    if (fsmComponent == null)
                    {
                        PrintLoadError("Unable to find FSM: " + toDeserialize.Name);
                    }
                    else if (fsmCache == null)
                    {
                        PrintLoadError("Unable to find cached FSM: " + toDeserialize.Name);
                    }
                    else
                    {

                        //Update the cached fsm's data
                        fsmCache.Name = toDeserialize.Name;
                        // Copying the saved index into the cache is what StartFSMs later checks to
                        // decide whether this FSM restarts.
                        fsmCache.ActiveStateName = toDeserialize.ActiveStateName;
                        fsmCache.ActiveStateIndex = toDeserialize.ActiveStateIndex;

                        //Force some state here
                        LoadActiveState(fsmComponent, toDeserialize.ActiveStateName);

                        //Next, we load the bool variables
                        int savedBoolVarsCount = toDeserialize.BoolVars != null ? toDeserialize.BoolVars.Length : 0;
                        // A count mismatch only warns, because the variables are then matched by
                        // name. For example, if the FSM has 3 bools and the save has 2, the
                        // warning reads "Current: 3, Save: 2", both saved bools load, and the
                        // third keeps its current value.
                        int fsmBoolVarsCount = fsmComponent.Fsm.Variables.BoolVariables != null ? fsmComponent.Fsm.Variables.BoolVariables.Length : 0;
                        if (fsmBoolVarsCount != savedBoolVarsCount)
                        {
                            PrintLoadWarning(String.Format("Bool Variable counts do not match. Current: {0}, Save: {1}", fsmBoolVarsCount, savedBoolVarsCount));
                        }

                        //Ok, so now we can load the booleans
                        if (fsmBoolVarsCount > 0)
                        {
                            FsmBool boolVar = null;
                            // The loop runs over the saved entries, but only when the FSM has bool
                            // variables at all. A saved name the FSM lacks produces a warning.
                            // UpdateBool changes the cache only where it already holds an entry
                            // with that name.
                            for (int j = 0; j < savedBoolVarsCount; j++)
                            {
                                boolVar = fsmComponent.Fsm.Variables.FindFsmBool(toDeserialize.BoolVars[j].Name);
                                if (boolVar != null)
                                {
                                    boolVar.Value = toDeserialize.BoolVars[j].Value;
                                    fsmCache.UpdateBool(toDeserialize.BoolVars[j].Name, toDeserialize.BoolVars[j].Value);
                                }
                                else
                                {
                                    PrintLoadWarning("Unable to find bool variable: " + toDeserialize.BoolVars[j].Name);
                                }
                            }
                        }

                        //Load the integer variables
                        int savedIntVarsCount = toDeserialize.IntVars != null ? toDeserialize.IntVars.Length : 0;
                        // Same pattern as the bools: warn on a count mismatch, then match each
                        // saved int by name.
                        int fsmIntVarsCount = fsmComponent.Fsm.Variables.IntVariables != null ? fsmComponent.Fsm.Variables.IntVariables.Length : 0;
                        if (fsmIntVarsCount != savedIntVarsCount)
                        {
                            PrintLoadWarning(String.Format("Int Variable counts do not match. Current: {0}, Saved: {1}", fsmIntVarsCount, savedIntVarsCount));
                        }

                        //Ok, so now we can load the ints
                        if (fsmIntVarsCount > 0)
                        {
                            FsmInt intVar = null;
                            for (int j = 0; j < savedIntVarsCount; j++)
                            {
                                intVar = fsmComponent.Fsm.Variables.FindFsmInt(toDeserialize.IntVars[j].Name);
                                if (intVar != null)
                                {
                                    intVar.Value = toDeserialize.IntVars[j].Value;
                                    fsmCache.UpdateInt(toDeserialize.IntVars[j].Name, toDeserialize.IntVars[j].Value);
                                }
                                else
                                {
                                    PrintLoadWarning("Unable to find int variable: " + toDeserialize.IntVars[j].Name);
                                }
                            }
                        }

                        //Load the string variables
                        int savedStringVarsCount = toDeserialize.StringVars != null ? toDeserialize.StringVars.Length : 0;
                        // Same pattern for strings: warn on a count mismatch, then match each
                        // saved string by name.
                        int fsmStringVarsCount = fsmComponent.Fsm.Variables.StringVariables != null ? fsmComponent.Fsm.Variables.StringVariables.Length : 0;
                        if (fsmStringVarsCount != savedStringVarsCount)
                        {
                            PrintLoadWarning(String.Format("String Variable counts do not match. Current: {0}, Saved: {1}", fsmStringVarsCount, savedStringVarsCount));
                        }

                        //Ok, so now we can load the strings
                        if (fsmStringVarsCount > 0)
                        {
                            FsmString stringVar = null;
                            for (int j = 0; j < savedStringVarsCount; j++)
                            {
                                stringVar = fsmComponent.Fsm.Variables.FindFsmString(toDeserialize.StringVars[j].Name);
                                if (stringVar != null)
                                {
                                    stringVar.Value = toDeserialize.StringVars[j].Value;
                                    fsmCache.UpdateString(toDeserialize.StringVars[j].Name, toDeserialize.StringVars[j].Value);
                                }
                                else
                                {
                                    PrintLoadWarning("Unable to find string variable: " + toDeserialize.StringVars[j].Name);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null with an error when the component array was never filled. The cache is sized
        /// to the component count on the first call and its SavedFsm objects are reused afterwards.
        /// The returned array is the cache itself, so later Save or Load calls change what a caller
        /// holds. A slot whose component is null keeps whatever it held before.
        /// </summary>
        public SavedFsm[] Save()
        {
            if (_allFsms == null)
            {
                PrintSaveError("No FSMs detected");
                return null;
            }

            if (_cachedFsms == null)
            {
                _cachedFsms = new SavedFsm[_allFsms.Length];
            }

            for (int i = 0; i < _cachedFsms.Length; i++)
            {
                PlayMakerFSM fsm = _allFsms[i];
                if (fsm != null)
                {
                    _cachedFsms[i] = SerializeFsm(fsm, _cachedFsms[i]);
                }
            }

            return _cachedFsms;
        }

        /// <summary>
        /// Fills toUpdate in place, or a new SavedFsm when toUpdate is null, and returns null for a
        /// null fsm. Each variable array is created on first use with the FSM's current count, and
        /// later calls refresh its entries.
        /// </summary>
        public static SavedFsm SerializeFsm(PlayMakerFSM fsm, SavedFsm toUpdate)
        {
            if (fsm != null)
            {
                //Prepare the object that we will serialize to
                SavedFsm toSerialize = toUpdate != null ? toUpdate : new SavedFsm();

                //Save the name
                toSerialize.Name = fsm.Fsm.Name;

                //SavedFsm objects likely have a made up name.  That is because most Fsm objects do not have names to compare against
                //Rather than compare byte by byte a name, we can compare integers
                if (toSerialize.ActiveStateName != fsm.ActiveStateName)
                {
                    toSerialize.ActiveStateName = fsm.ActiveStateName;
                    // The index is recomputed only when the state name differs from the stored
                    // one, so a matching name keeps the stored index. Array.IndexOf gives -1 when
                    // the active state is not in FsmStates. A fresh SavedFsm starts with a null
                    // name and index 0.
                    toSerialize.ActiveStateIndex = Array.IndexOf(fsm.FsmStates, fsm.Fsm.ActiveState);
                }

                //Save the boolean variables
                int boolVarsCount = fsm.FsmVariables.BoolVariables != null ? fsm.FsmVariables.BoolVariables.Length : 0;
                if (boolVarsCount > 0)
                {
                    //Prepare our array of bool variables
                    if (toSerialize.BoolVars == null)
                    {
                        // The array is sized once from the count at that time and reused by later
                        // calls.
                        toSerialize.BoolVars = new SavedFsmBool[boolVarsCount];
                    }

                    //Iterate through each available bool variable
                    for (int i = 0; i < boolVarsCount; i++)
                    {
                        // An empty slot gets a new entry built from variable i. A filled slot is
                        // refreshed through UpdateBool, which matches by name, sets every entry
                        // carrying that name and adds nothing.
                        if (toSerialize.BoolVars[i] == null)
                        {
                            toSerialize.BoolVars[i] = new SavedFsmBool(fsm.FsmVariables.BoolVariables[i].Name, fsm.FsmVariables.BoolVariables[i].Value);
                        }
                        else
                        {
                            toSerialize.UpdateBool(fsm.FsmVariables.BoolVariables[i].Name, fsm.FsmVariables.BoolVariables[i].Value);
                        }
                    }
                }

                //Save the int variables
                int intVarsCount = fsm.FsmVariables.IntVariables != null ? fsm.FsmVariables.IntVariables.Length : 0;
                if (intVarsCount > 0)
                {
                    //Prepare our array of int variables
                    if (toSerialize.IntVars == null)
                    {
                        toSerialize.IntVars = new SavedFsmInt[intVarsCount];
                    }

                    //Iterate through each available int variable
                    for (int i = 0; i < intVarsCount; i++)
                    {
                        // Same slot logic as the bools, for int variables.
                        if (toSerialize.IntVars[i] == null)
                        {
                            toSerialize.IntVars[i] = new SavedFsmInt(fsm.FsmVariables.IntVariables[i].Name, fsm.FsmVariables.IntVariables[i].Value);
                        }
                        else
                        {
                            toSerialize.UpdateInt(fsm.FsmVariables.IntVariables[i].Name, fsm.FsmVariables.IntVariables[i].Value);
                        }
                    }
                }

                //Save the string variables
                int stringVarsCount = fsm.FsmVariables.StringVariables != null ? fsm.FsmVariables.StringVariables.Length : 0;
                if (stringVarsCount > 0)
                {
                    //Prepare our array of string variables
                    if (toSerialize.StringVars == null)
                    {
                        toSerialize.StringVars = new SavedFsmString[stringVarsCount];
                    }

                    //Iterate through each available string variable
                    for (int i = 0; i < stringVarsCount; i++)
                    {
                        // Same slot logic as the bools, for string variables.
                        if (toSerialize.StringVars[i] == null)
                        {
                            toSerialize.StringVars[i] = new SavedFsmString(fsm.FsmVariables.StringVariables[i].Name, fsm.FsmVariables.StringVariables[i].Value);
                        }
                        else
                        {
                            toSerialize.UpdateString(fsm.FsmVariables.StringVariables[i].Name, fsm.FsmVariables.StringVariables[i].Value);
                        }
                    }
                }

                return toSerialize;
            }

            return null;
        }
        /// <summary>
        /// Always builds a new record, because no existing one is passed to fill.
        /// </summary>
        public static SavedFsm SerializeFsm(PlayMakerFSM fsm)
        {
            return SerializeFsm(fsm, null);
        }

        /// <summary>
        /// Returns the component's position, which is also its position in the cache. Returns -1
        /// for a null component, a missing array, or a component not found on this object.
        /// </summary>
        public int IndexOfFSM(PlayMakerFSM fsmComponent)
        {
            if (fsmComponent == null)
            {
                return -1;
            }
            else if (_allFsms == null)
            {
                return -1;
            }

            return Array.IndexOf(_allFsms, fsmComponent);
        }

        /// <summary>
        /// The FSM is always stopped first. StartState changes only when the named state exists in
        /// FsmStates, so the next Fsm.Start, as in StartFSMs, begins there. For an empty or unknown
        /// name StartState is left as it was, and an unknown name also logs an error.
        /// </summary>
        private void LoadActiveState(PlayMakerFSM fsmComponent, string activeStateName)
        {
            if (fsmComponent == null)
            {
                return;
            }

            //First, we have to stop the FSM in its current place
            fsmComponent.Fsm.Stop();

            //Null or empty strings set us to the initial state
            if (String.IsNullOrEmpty(activeStateName))
            {
                return;
            }

            //Let's make sure we have the appropriate state to switch to
            var state = fsmComponent.FsmStates.FirstOrDefault(delegate (FsmState state_)
            {
                return state_.Name == activeStateName;
            });

            //Display an error message
            if (state == null)
            {
                PrintLoadError("Unable to find state: " + activeStateName);
                return;
            }

            //Ok now we can call for the FSM to play from a specified start state
            fsmComponent.Fsm.StartState = activeStateName;
        }

        /// <summary>
        /// Returns the first cached record whose Name matches, or null. Those names come from
        /// fsm.Fsm.Name in SerializeFsm, so two FSMs with the same name always resolve to the first
        /// record.
        /// </summary>
        private SavedFsm GetCachedFsm(string name)
        {
            if (_cachedFsms != null)
            {
                for (int i = 0; i < _cachedFsms.Length; i++)
                {
                    if (_cachedFsms[i] != null && _cachedFsms[i].Name == name)
                    {
                        return _cachedFsms[i];
                    }
                }
            }

            return null;
        }
        
        /// <summary>
        /// True for the three message action types. The check uses "is", so subclasses of those
        /// types also count.
        /// </summary>
        private static bool IsNonSaveableAction(FsmStateAction action)
        {
            return (
                   action is DisplayMessage ||
                   action is DisplayMessageAndReveal ||
                   action is ShowMenuMessage
                );
        }
    }

    /// <summary>
    /// Plain data record for one FSM. Its public fields and the Serializable attribute are what the
    /// serializer writes.
    /// </summary>
    [Serializable]
    public class SavedFsm
    {
        public string Name;
        public string ActiveStateName;
        /// <summary>
        /// Position of the active state in the component's FsmStates array, or -1 when
        /// Array.IndexOf found none. StartFSMs skips FSMs that have a negative value.
        /// </summary>
        public int ActiveStateIndex;
        public SavedFsmBool[] BoolVars;
        public SavedFsmInt[] IntVars;
        public SavedFsmString[] StringVars;

        public SavedFsm()
        {

        }

        /// <summary>
        /// Sets Value on every entry with a matching name, duplicates included. A name with no
        /// entry is ignored rather than added, and a null array makes this a no-op.
        /// </summary>
        public void UpdateBool(string name, bool value)
        {
            if (BoolVars != null)
            {
                for (int i = 0; i < BoolVars.Length; i++)
                {
                    if (BoolVars[i] != null && BoolVars[i].Name == name)
                    {
                        BoolVars[i].Value = value;
                    }
                }
            }
        }

        /// <summary>
        /// Same name-based update as UpdateBool, for int entries.
        /// </summary>
        public void UpdateInt(string name, int value)
        {
            if (IntVars != null)
            {
                for (int i = 0; i < IntVars.Length; i++)
                {
                    if (IntVars[i] != null && IntVars[i].Name == name)
                    {
                        IntVars[i].Value = value;
                    }
                }
            }
        }

        /// <summary>
        /// Same name-based update as UpdateBool, for string entries.
        /// </summary>
        public void UpdateString(string name, string value)
        {
            if (StringVars != null)
            {
                for (int i = 0; i < StringVars.Length; i++)
                {
                    if (StringVars[i] != null && StringVars[i].Name == name)
                    {
                        StringVars[i].Value = value;
                    }
                }
            }
        }

        /// <summary>
        /// Copies by position. Existing entries keep their names and only their Value fields are
        /// overwritten. Missing or shorter arrays grow to the length of other's arrays, and the
        /// added entries take other's names and values.
        /// </summary>
        public void Copy(SavedFsm other)
        {
            // A null other leaves this record unchanged. The name, active state name and active
            // state index are overwritten unconditionally.
            if (other != null)
            {
                Name = other.Name;
                ActiveStateName = other.ActiveStateName;
                ActiveStateIndex = other.ActiveStateIndex;

                //Update bool Values
                if (other.BoolVars != null)
                {
                    // Array.Resize keeps the existing entries and fills the new slots with null,
                    // which the loop below then builds from other. Arrays never shrink, so entries
                    // beyond other's length stay as they were. For example, with 2 bools here and
                    // 3 in other, entries 0 and 1 keep their names and take other's values, and
                    // entry 2 becomes a copy of other's third.
                    if (BoolVars == null || BoolVars.Length < other.BoolVars.Length)
                    {
                        Array.Resize(ref BoolVars, other.BoolVars.Length);
                    }

                    for (int i = 0; i < other.BoolVars.Length; i++)
                    {
                        if (BoolVars[i] == null)
                        {
                            BoolVars[i] = new SavedFsmBool(other.BoolVars[i].Name, other.BoolVars[i].Value);
                        }
                        else
                        {
                            BoolVars[i].Value = other.BoolVars[i].Value;
                        }
                    }
                }

                //Update int Values
                if (other.IntVars != null)
                {
                    // Same grow-then-copy logic as the bools, for int entries.
                    if (IntVars == null || IntVars.Length < other.IntVars.Length)
                    {
                        Array.Resize(ref IntVars, other.IntVars.Length);
                    }

                    for (int i = 0; i < other.IntVars.Length; i++)
                    {
                        if (IntVars[i] == null)
                        {
                            IntVars[i] = new SavedFsmInt(other.IntVars[i].Name, other.IntVars[i].Value);
                        }
                        else
                        {
                            IntVars[i].Value = other.IntVars[i].Value;
                        }
                    }
                }

                //Update string Values
                if (other.StringVars != null)
                {
                    // Same grow-then-copy logic as the bools, for string entries.
                    if (StringVars == null || StringVars.Length < other.StringVars.Length)
                    {
                        Array.Resize(ref StringVars, other.StringVars.Length);
                    }

                    for (int i = 0; i < other.StringVars.Length; i++)
                    {
                        if (StringVars[i] == null)
                        {
                            StringVars[i] = new SavedFsmString(other.StringVars[i].Name, other.StringVars[i].Value);
                        }
                        else
                        {
                            StringVars[i].Value = other.StringVars[i].Value;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Base record that holds only the variable name, which is the key used by the FindFsm lookups
    /// in Load and by the SavedFsm update methods.
    /// </summary>
    [Serializable]
    public class SavedVariable
    {
        public string Name;

        public SavedVariable()
        {
            Name = null;
        }

        public SavedVariable(string name)
        {
            Name = name;
        }
    }

    [Serializable]
    public class SavedFsmInt : SavedVariable
    {
        public int Value;

        /// <summary>
        /// The parameterless constructor chains to a null name and the default int value of zero.
        /// </summary>
        public SavedFsmInt() : this(null, default(int)) { }

        public SavedFsmInt(string name, int value) : base(name)
        {
            Value = value;
        }
    }

    [Serializable]
    public class SavedFsmBool : SavedVariable
    {
        public bool Value;

        /// <summary>
        /// The parameterless constructor chains to a null name and false.
        /// </summary>
        public SavedFsmBool() : this(null, default(bool)) { }

        public SavedFsmBool(string name, bool value) : base(name)
        {
            Value = value;
        }
    }

    [Serializable]
    public class SavedFsmString : SavedVariable
    {
        public string Value;

        /// <summary>
        /// The parameterless constructor chains to a null name and a null value.
        /// </summary>
        public SavedFsmString() : this(null, default(string)) { }

        public SavedFsmString(string name, string value) : base(name)
        {
            Value = value;
        }
    }
}
