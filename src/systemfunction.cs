/*
 * Exposes game, actor, effect, audio, voice and platform operations to Lua scripts as native
 * callbacks, which registerFunc gathers into a library named System. Each callback reads its
 * positional arguments off the Lua stack with LuaDLL and converts them. It then hands the work to
 * baselogic, to the hero component on pad or to an actor's component, pushes any results, and
 * returns how many it pushed. Many actor callbacks accept an actor that is registered but whose
 * GameObject has not loaded yet (mRoot null); they store the request on the actorbase instead of
 * acting on it. Static state is shared between calls: saved volumes, a recording flag and a clip
 * queue for voice chat, a list of pick-up animations that onUpdate must advance, and a data file
 * that the read functions consume in order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ProtocolBuffer;
using LuaInterface;
using System;
using System.Text;
using DG.Tweening;
using YunvaIM;

/// <summary>
/// Holds the native functions behind the Lua System library together with the static state that
/// several of them share; systemfunction itself has only static members.
/// </summary>
public class systemfunction {

    /// <summary>
    /// One queued voice clip. mUrl is what recordPlaySound hands to the playback request. mYyPath
    /// travels with the onRecordPoint and onRecordHorn events so Lua can tell which clip began or
    /// ended.
    /// </summary>
    public struct RecordData
    {
        public string mUrl;
        public string mYyPath;

        public RecordData(string url,string yyPath)
        {
            mUrl = url;
            mYyPath = yyPath;
        }
    }

    /// <summary>
    /// Moves a pick-up effect object a little closer to a target actor each frame.
    /// systemfunction.onUpdate drives every live instance and destroys obj once the instance
    /// reports it is done.
    /// </summary>
    class pickani
    {
        public GameObject obj = null;
        public GameObject target = null;
        /// <summary>
        /// Static, so all instances share one offset. Each constructor writes y, and every pickani
        /// in flight then aims at the height given to the most recently constructed one. x and z
        /// stay 0, so the aim point sits straight above the target's pivot.
        /// </summary>
        public static Vector3 pickPos = new Vector3(0.0f, 0.9f, 0.0f);
        float speed = 6.0f;
        /// <summary>
        /// Zero or negative s or h keep the defaults of 6 units per second and 0.9 height. For
        /// example, pickani(0, 1.5) gives speed 6 and aim height 1.5, while pickani(3, 0) gives
        /// speed 3 and resets the shared height to 0.9.
        /// </summary>
        public pickani( float s,float h)
        {
            speed = 6.0f;
            pickPos.y = 0.9f;
            if (s > 0)
            {
                speed = s;
            }
            if (h > 0)
            {
                pickPos.y = h;
            }
        }
        /// <summary>
        /// Returns true when the animation is finished: either the target is gone, or after this
        /// frame's step obj lies within 0.1 units of the aim point. The step is speed times
        /// Time.deltaTime along the straight line to the aim point. At speed 6 and 60 frames per
        /// second, obj covers 0.1 units per frame.
        /// </summary>
        public bool onUpdate()
        {
            // Unity's overloaded comparison also makes a destroyed target equal null. A target
            // despawned mid-flight therefore ends the animation instead of throwing.
            if (target == null)
            {
                return true;
            }
           
            // Recomputed every frame from the target's current position, so a moving target is
            // followed rather than the spot where it stood when pickAni ran.
            Vector3 nPos = target.transform.position + pickPos;
            Vector3 nPath = nPos-obj.transform.position;
            Vector3 nDir = nPath.normalized;
            obj.transform.position = obj.transform.position + nDir * Time.deltaTime * speed;

            // Measured after the move; a remaining distance of 0.1 or less counts as arrival.
            float nmag = (obj.transform.position - nPos).magnitude;
            if (nmag <= 0.1f)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Source of ids for runAction sequences, starting at 10000000 and incremented once per
    /// successful runAction. The value is set as the DOTween id and also returned to Lua.
    /// </summary>
    static uint sActionID = 10000000;
    /// <summary>
    /// Volume the effects had before recording or voice playback muted them; -1 means nothing is
    /// saved and the live baselogic volumes are current. While a value is saved,
    /// setSoundEffectVolume updates this copy instead of the live volume, so the new choice takes
    /// effect when the mute ends.
    /// </summary>
    static float sEffectVolume = -1f;
    /// <summary>
    /// Music counterpart of sEffectVolume, saved and cleared together with it. setMusicVolume tests
    /// this field; the other volume checks test sEffectVolume.
    /// </summary>
    static float sMusicVolume = -1f;
    /// <summary>
    /// True between recordStart and recordStop/resumeValume/createScene; recordPlay only queues
    /// clips while this is set.
    /// </summary>
    static bool sIsRecording = false;

    /// <summary>
    /// Scratch vector handed by reference to baselogic.moveTarget, which may rewrite it. moveTarget
    /// returns whatever x and z the vector holds afterwards.
    /// </summary>
    static Vector3	targetVector = Vector3.zero;

    /// <summary>
    /// Slot name passed to baselogic.battleTextEffect for every battle text.
    /// </summary>
    public static string slotHitText = "slot_hittext";
    /// <summary>
    /// Name given to the child object that pickAni creates to carry the flying effect.
    /// </summary>
    public static string slotDropEffect = "slot_dropeffect";
    public static string slotName = "slot_name";


    /// <summary>
    /// Stands in for a nil text argument in hangTitle, so baselogic.hangTitle receives an empty
    /// string rather than null.
    /// </summary>
    public static string nullText = string.Empty;
    public static string dropText = "drop";

    /// <summary>
    /// Active pick-up animations, advanced by onUpdate. mPickTomb is scratch space for the
    /// instances that finish during the current onUpdate call, and it is cleared at the start of
    /// that call.
    /// </summary>
    public static ArrayList mPickObj = new ArrayList();
    public static ArrayList mPickTomb = new ArrayList();

    /// <summary>
    /// Voice clips waiting to play, keyed 0, 1, 2 and so on in arrival order, because each Add uses
    /// the current Count as its key. Key 0 is the clip playing now. recordPlaySound renumbers the
    /// rest after it finishes, so the keys stay contiguous from 0, which the Count-based keys and
    /// the [0] lookups rely on.
    /// </summary>
    static Dictionary<int, RecordData> mSoundPlayList = new Dictionary<int, RecordData>();

    /// <summary>
    /// Returns Time.timeSinceLevelLoad, so the tick counts seconds and restarts at 0 whenever a new
    /// Unity level loads.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int getCurTick(IntPtr luaState)
    {
        LuaDLL.lua_pushnumber(luaState, Time.timeSinceLevelLoad);
        return 1;
    }

    /// <summary>
    /// Arguments: server, port, account, time and cert. The time string is also given to
    /// baselogic.yvLogin, which runs before the game login call.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int login(IntPtr luaState)
    {
        string server = LuaDLL.lua_tostring(luaState, 1);
        int port = (int)LuaDLL.lua_tonumber(luaState, 2);
        string account = LuaDLL.lua_tostring(luaState, 3);
        string time = LuaDLL.lua_tostring(luaState, 4);
        string cert = LuaDLL.lua_tostring(luaState, 5);

        baselogic.yvLogin(time);
        baselogic.loginFunc(server, port, account, time, cert);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int reLogin(IntPtr luaState)
    {
        baselogic.reLoginFunc();
        return 0;
    }

    /// <summary>
    /// Arguments: name, sex, fraction and index. The three numbers are truncated to unsigned
    /// integers before being handed to baselogic.createRoleFunc.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int createRole(IntPtr luaState)
    {
        string name = LuaDLL.lua_tostring(luaState, 1);
        uint sex = (uint)LuaDLL.lua_tonumber(luaState, 2);
        uint fraction = (uint)LuaDLL.lua_tonumber(luaState, 3);
        uint index = (uint)LuaDLL.lua_tonumber(luaState, 4);

        baselogic.createRoleFunc(name, sex, fraction, index);
        return 0;
    }

    /// <summary>
    /// Enters with the chosen role, then stores it through setSelectRole and saves the account
    /// info. reEnterGame and getSelectRole read the id stored here.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int enterGame(IntPtr luaState)
    {
        uint id = (uint)LuaDLL.lua_tonumber(luaState, 1);
        baselogic.enterGameFunc(id);
        baselogic.setSelectRole(id);
        baselogic.saveAccountInfo();
        return 0;
    }

    /// <summary>
    /// Takes no arguments from Lua; it re-enters with the id that enterGame stored through
    /// setSelectRole.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int reEnterGame(IntPtr luaState)
    {
        baselogic.enterGameFunc(baselogic.getSelectRole());
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int returnRole(IntPtr luaState)
    {
        baselogic.returnRole();
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int returnLogin(IntPtr luaState)
    {
        baselogic.returnLogin();
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int enterConfirm(IntPtr luaState)
    {
        baselogic.enterConfirmFunc();
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int redirectConfirm(IntPtr luaState)
    {
        baselogic.redirectConfirm();
        return 0;
    }

    /// <summary>
    /// Only the ground coordinates x and z are passed; height is left to baselogic.moveLogicFunc.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int moveLogic(IntPtr luaState)
    {
        float x = (float)LuaDLL.lua_tonumber(luaState, 1);
        float z = (float)LuaDLL.lua_tonumber(luaState, 2);

        baselogic.moveLogicFunc(x, z);
        return 0;
    }

    /// <summary>
    /// Pushes the id held by baselogic.getSelectRole, the one enterGame stores.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int getSelectRole(IntPtr luaState)
    {
        uint id = baselogic.getSelectRole();
        LuaDLL.lua_pushnumber(luaState, id);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int quitGame(IntPtr luaState)
    {
        baselogic.quitGame();
        return 0;
    }

    /// <summary>
    /// Arguments: a move state number, then x and z, passed unchanged to baselogic.moveSyncFunc.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int moveSync(IntPtr luaState)
    {
        uint moveState = (uint)LuaDLL.lua_tonumber(luaState, 1);
        float x = (float)LuaDLL.lua_tonumber(luaState, 2);
        float z = (float)LuaDLL.lua_tonumber(luaState, 3);

        baselogic.moveSyncFunc(moveState, x, z);
        return 0;
    }

    /// <summary>
    /// Writes the string to the Unity log through MonoBehaviour.print.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int trace(IntPtr luaState)
    {
        string str = LuaDLL.lua_tostring(luaState, 1);
        MonoBehaviour.print(str);
        return 0;
    }

    /// <summary>
    /// Does not log anything; it stores the string in localactor.trace, and each call replaces the
    /// previous text.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int traceEx(IntPtr luaState)
    {
        string str = LuaDLL.lua_tostring(luaState, 1);
        localactor.trace = str;
        return 0;
    }

    /// <summary>
    /// Loads another script by the name given, through luahelper.loadScript.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int include(IntPtr luaState)
    {
        string str = LuaDLL.lua_tostring(luaState, 1);
        luahelper.loadScript(str);
        return 0;
    }

    /// <summary>
    /// Binds an event key to the name of a Lua function. The voice functions here raise such events
    /// through baselogic.fireGlobalEvent with the keys onRecordStop, onRecordPoint and
    /// onRecordHorn.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int setGlobalEvent(IntPtr luaState)
    {
        string key = LuaDLL.lua_tostring(luaState, 1);
        string callback = LuaDLL.lua_tostring(luaState, 2);

        baselogic.setGlobalEvent(key, callback);
        return 0;
    }

    /// <summary>
    /// Closes the shared socket client connection; nothing in these functions reconnects it.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int disconnect(IntPtr luaState)
    {
        ZalroRia.socketclient.shareSocketClient().closeSocket();
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int getLoadPercent(IntPtr luaState)
    {
        LuaDLL.lua_pushnumber(luaState, baselogic.getLoadPercent());
        return 1;
    }

    /// <summary>
    /// Drives the local hero's skill animation, and does nothing when no hero component exists yet.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int localSkillAction(IntPtr luaState)
    {
        string action = LuaDLL.lua_tostring(luaState, 1);
        uint skillID = (uint)LuaDLL.lua_tonumber(luaState, 2);
        uint skillStage = (uint)LuaDLL.lua_tonumber(luaState, 3);

        if (pad.sHeroComp != null)
            pad.sHeroComp.skillAction(action, skillID, skillStage);
        return 0;
    }

    /// <summary>
    /// Plays a faded action on a preloaded demo actor, found by name in baselogic.preloadCache. The
    /// fade time is read only when exactly three arguments are passed; with two, or with four or
    /// more, it stays 0.2 seconds.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int demoFadeAction(IntPtr luaState)
    {
        string actorname = LuaDLL.lua_tostring(luaState, 1);
        string action = LuaDLL.lua_tostring(luaState, 2);
        int count = LuaDLL.lua_gettop(luaState);
        float fadeTime = 0.2f;
        if (count == 3)
        {
            fadeTime = (float)LuaDLL.lua_tonumber(luaState, 3);
        }
        actorbase ab = null;
        baselogic.preloadCache.TryGetValue(actorname, out ab);
        if (ab == null)
        {
            return 0;
        }
        GameObject obj = ab.mRoot;
        if (obj == null)
        {
            return 0;
        }
        // The root is expected to carry a demoactor component; only the cache entry and the root
        // object are checked before it is used.
        demoactor comp = obj.GetComponent<demoactor>();
        comp.fadeAction(action, fadeTime);
        return 0;
    }

    /// <summary>
    /// Applies the same factor to all three axes, replacing any earlier scale; an id with no object
    /// is ignored.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int setEntityScale(IntPtr luaState)
    {
        long id = (long)LuaDLL.lua_tonumber(luaState, 1);
        float scale = (float)LuaDLL.lua_tonumber(luaState, 2);

        GameObject obj = baselogic.getActorObject(id);
        if (obj == null)
        {
            return 0;
        }
        obj.transform.localScale = new Vector3(scale, scale, scale);
        return 0;
    }

    /// <summary>
    /// Arguments: actor name, x, y, z, then up to three rotation values. Five, six or seven
    /// arguments fill rotateX; rotateX and rotateY; or all three. Any other count leaves all
    /// rotation values at 0; for example, eight arguments set only the position values.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int demoSetPosition(IntPtr luaState)
    {
        string actorname = LuaDLL.lua_tostring(luaState, 1);
        float x = (float)LuaDLL.lua_tonumber(luaState, 2);
        float y = (float)LuaDLL.lua_tonumber(luaState, 3);
        float z = (float)LuaDLL.lua_tonumber(luaState, 4);
        float rotateX = 0f;
        float rotateY = 0f;
        float rotateZ = 0f;
        int count = LuaDLL.lua_gettop(luaState);
        if (count == 5)
        {
            rotateX = (float)LuaDLL.lua_tonumber(luaState, 5);
        }
        else if (count == 6)
        {
            rotateX = (float)LuaDLL.lua_tonumber(luaState, 5);
            rotateY = (float)LuaDLL.lua_tonumber(luaState, 6);
        }
        else if (count == 7)
        {
            rotateX = (float)LuaDLL.lua_tonumber(luaState, 5);
            rotateY = (float)LuaDLL.lua_tonumber(luaState, 6);
            rotateZ = (float)LuaDLL.lua_tonumber(luaState, 7);
        }
        actorbase ab = null;
        baselogic.preloadCache.TryGetValue(actorname, out ab);
        if (ab == null)
        {
            return 0;
        }
        GameObject obj = ab.mRoot;
        if (obj == null)
        {
            return 0;
        }
        demoactor comp = obj.GetComponent<demoactor>();
        comp.setPosition(new Vector3(x, y, z));
        // The values go directly into a quaternion with w set to 1, not through Euler angles. With
        // all three at 0 this is the identity rotation, so a call with only a position also resets
        // the rotation.
        comp.setRotate(new Quaternion(rotateX, rotateY, rotateZ, 1f));
        return 0;
    }

    /// <summary>
    /// Sets the position through the remoteactor component rather than the transform; an id with no
    /// object is ignored.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int remoteSetPosition(IntPtr luaState)
    {
        long actorId = (long)LuaDLL.lua_tonumber(luaState, 1);
        float x = (float)LuaDLL.lua_tonumber(luaState, 2);
        float y = (float)LuaDLL.lua_tonumber(luaState, 3);
        float z = (float)LuaDLL.lua_tonumber(luaState, 4);

        GameObject obj = baselogic.getActorObject(actorId);
        if (obj == null)
        {
            return 0;
        }
        remoteactor actor = obj.GetComponent<remoteactor>();
        actor.setPosition(new Vector3(x, y, z));
        return 0;
    }

    /// <summary>
    /// Like demoFadeAction, but starts the action on the preloaded actor without a fade.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int demoSkillAction(IntPtr luaState)
    {
        string actorname = LuaDLL.lua_tostring(luaState, 1);
        string action = LuaDLL.lua_tostring(luaState, 2);

        actorbase ab = null;
        baselogic.preloadCache.TryGetValue(actorname, out ab);
        if (ab == null)
        {
            return 0;
        }
        GameObject obj = ab.mRoot;
        if (obj == null)
        {
            return 0;
        }
        demoactor comp = obj.GetComponent<demoactor>();
        comp.skillAction(action);
        return 0;
    }

    /// <summary>
    /// Returns quietly when no preloaded actor has the given name.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int setActorActive(IntPtr luaState)
    {
        string actorname = LuaDLL.lua_tostring(luaState, 1);
        bool active = LuaDLL.lua_toboolean(luaState, 2);
        actorbase ab = null;
        if (!baselogic.preloadCache.TryGetValue(actorname, out ab))
        {
            return 0;
        }
        // Whatever active is, the wing's renderer ends up hidden; demoEquipWing shows it again.
        ab.mRoot.SetActive(active);
		if (ab.mWing != null && ab.mWing.mRoot != null)
		{
			ab.mWing.mRoot.renderer.enabled = false;
		}
        return 0;
    }

    /// <summary>
    /// Takes no arguments and tears down every preloaded actor. For each one it destroys the shared
    /// mesh of a skinned root renderer and then the root object. Afterwards it empties
    /// baselogic.preloadCache and drops four named effects from baselogic.effectPreloadCache.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int unPreloadActor(IntPtr luaState)
    {
        foreach (KeyValuePair<string, actorbase> v in baselogic.preloadCache)
        {
            actorbase actor = v.Value;
            // The cast yields null when the root has no renderer or has a renderer of another
            // kind; then only the root is destroyed.
            SkinnedMeshRenderer smRenderer = actor.mRoot.renderer as SkinnedMeshRenderer;
            if (smRenderer != null)
            {
                UnityEngine.Object.DestroyImmediate(smRenderer.sharedMesh);
            }
            UnityEngine.Object.DestroyImmediate(actor.mRoot);
        }
        // Cleared after the loop, because removing entries from a Dictionary while enumerating it
        // throws.
        baselogic.preloadCache.Clear();
        // Only these four effect entries are dropped; any other preloaded effects stay cached.
        baselogic.effectPreloadCache.Remove("xrjm_zs_skill");
        baselogic.effectPreloadCache.Remove("xrjm_fs_skill");
        baselogic.effectPreloadCache.Remove("xrjm_gjs_skill");
        baselogic.effectPreloadCache.Remove("xrjm_lts_skill");
        return 0;
    }

    /// <summary>
    /// Loads the named effect into the effect cache ahead of use through baselogic.preloadEffRes.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int preloadEffect(IntPtr luaState)
    {
        string name = LuaDLL.lua_tostring(luaState, 1);
        baselogic.preloadEffRes(name);
        return 0;
    }

    /// <summary>
    /// Starts a skill on a remote actor. When the actor is registered but its object has not
    /// loaded, the skill name is parked in mActionQueue instead. That field holds one name, so a
    /// later call before loading replaces the earlier one. An unknown id is ignored.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int remoteSkillAction(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        string skill = LuaDLL.lua_tostring(luaState, 2);

        actorbase ab = baselogic.getActor(actor);
        if (ab == null)
        {
            return 0;
        }
        if (ab.mRoot == null)
        {
            ab.mActionQueue = skill;
            return 0;
        }
        remoteactor comp = ab.mRemoteActor;
        comp.skillAction(skill);

        return 0;
    }

    /// <summary>
    /// Uses the same parking as remoteSkillAction: an actor without an object keeps the state in
    /// mWallState. For a loaded actor, the remoteactor component found on its root applies the
    /// state.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int changeWallState(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        int state = (int)LuaDLL.lua_tonumber(luaState, 2);

        actorbase ab = baselogic.getActor(actor);
        if (ab == null)
        {
            return 0;
        }
        if (ab.mRoot == null)
        {
            ab.mWallState = state;
            return 0;
        }
        remoteactor comp = ab.mRoot.GetComponent<remoteactor>();
        comp.SetWallState(state);
        return 0;
    }

    /// <summary>
    /// Appends waypoints to a remote actor's path. Unlike the callbacks that park state, an actor
    /// whose object does not exist yet simply loses these waypoints.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int remoteMove(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);

        GameObject obj = baselogic.getActorObject(actor);

        if (obj == null)
        {
            return 0;
        }
        remoteactor comp = obj.GetComponent<remoteactor>();
        int cnt = LuaDLL.lua_gettop(luaState);
        // Each waypoint uses 4 slots (x, z, inBattle, speed) starting at slot 2. i < cnt skips a last
        // group that lacks its final values.
        for (int i = 2; i < cnt; i += 4)
        {
            float x = (float)LuaDLL.lua_tonumber(luaState, i);
            float z = (float)LuaDLL.lua_tonumber(luaState, i + 1);
            bool inBattle = LuaDLL.lua_toboolean(luaState, i + 2);
            float speed = (float)LuaDLL.lua_tonumber(luaState, i + 3);
            comp.pushPath(x, z, inBattle, speed);
        }
        return 0;
    }

    /// <summary>
    /// Pushes whether the remote actor is moving. With no object it pushes nothing, so Lua receives
    /// nil.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int getRemoteMoveState(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);

        GameObject obj = baselogic.getActorObject(actor);

        if (obj == null)
        {
            return 0;
        }
        remoteactor comp = obj.GetComponent<remoteactor>();
        LuaDLL.lua_pushboolean(luaState, comp.mIsMoving);
        return 1;
    }

    /// <summary>
    /// The first nine arguments are required. A tenth sets guirenEffect. The type is read from an
    /// eleventh only when there are exactly eleven arguments; otherwise it stays "actor". For
    /// example, ten arguments give a guiren effect with type "actor".
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int createPrecious(IntPtr luaState)
    {
        uint id = (uint)LuaDLL.lua_tonumber(luaState, 1);
        string preciousID = LuaDLL.lua_tostring(luaState, 2);
        string resName = LuaDLL.lua_tostring(luaState, 3);
        float x = (float)LuaDLL.lua_tonumber(luaState, 4);
        float y = (float)LuaDLL.lua_tonumber(luaState, 5);
        float z = (float)LuaDLL.lua_tonumber(luaState, 6);
        float scale = (float)LuaDLL.lua_tonumber(luaState, 7);
        string effectSlot = LuaDLL.lua_tostring(luaState, 8);
        string effect = LuaDLL.lua_tostring(luaState, 9);
        string guirenEffect=string.Empty;
        if (LuaDLL.lua_gettop(luaState) > 9)
        {
            guirenEffect = LuaDLL.lua_tostring(luaState, 10);
        }
        string type = "actor";
        if (LuaDLL.lua_gettop(luaState) == 11)
        {
            type = LuaDLL.lua_tostring(luaState, 11);
        }
        baselogic.createPrecious(id, preciousID, resName, x, y, z, scale, effectSlot, effect, guirenEffect, type);
        return 0;
    }

    /// <summary>
    /// Passes the id string to baselogic.destroyPrecious.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int destroyPrecious(IntPtr luaState)
    {
        string preciousID = LuaDLL.lua_tostring(luaState, 1);
        baselogic.destroyPrecious(preciousID);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int createPreciousEffect(IntPtr luaState)
    {
        string preciousID = LuaDLL.lua_tostring(luaState, 1);
        string slot = LuaDLL.lua_tostring(luaState, 2);
        string effect = LuaDLL.lua_tostring(luaState, 3);
        // The part of preciousID before the first '_' must be a numeric actor id; preview actors
        // are checked when no regular actor matches. An id matching neither, or an actor still
        // loading, does nothing.
        string[] arr = preciousID.Split('_');
        actorbase actor = baselogic.getActor(uint.Parse(arr[0]));
        if (actor == null)
        {
            actor = baselogic.getPreActor(uint.Parse(arr[0]));
        }
        if (actor == null || actor.mRoot == null)
        {
            return 0;
        }
        // Preview actors get effShowType.UI and all others DontDeal, and the effect is sized by
        // the actor root's local x scale. An id such as 12_baoju, the form unPreview destroys,
        // parses to 12. When no regular actor has id 12, it is looked up among preview actors.
        baselogic.createPreciousEffect(actor.mUIWidget, preciousID, slot, effect, actor.mRoot.transform.localScale.x, actor.mType == actorbase.previewActor ? baselogic.effShowType.UI : baselogic.effShowType.DontDeal);
        return 0;
    }

    /// <summary>
    /// Preview actors are looked up by unsigned id through getPreActor, scene actors by long id
    /// through getActor. The preview variants pass false as the first flag where the scene variants
    /// pass true.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int previewActorEquipWeapon(IntPtr luaState)
    {
        uint actor = (uint)LuaDLL.lua_tonumber(luaState, 1);
        int slot = (int)LuaDLL.lua_tonumber(luaState, 2);
        string path = LuaDLL.lua_tostring(luaState, 3);
        actorbase ab = baselogic.getPreActor(actor);
        if (ab == null)
        {
            return 0;
        }
        ab.equipWeapon(slot, path, false, false);
        return 0;
    }

    /// <summary>
    /// The path is split on baselogic.sepChar. The first field goes in as the main name and the
    /// whole array as the list. A path without the separator gives a one-element array holding the
    /// full path.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int previewActorEquipWing(IntPtr luaState)
    {
        uint actor = (uint)LuaDLL.lua_tonumber(luaState, 1);
        string path = LuaDLL.lua_tostring(luaState, 2);
        actorbase ab = baselogic.getPreActor(actor);
        if (ab == null)
        {
            return 0;
        }
        string[] arr = path.Split(baselogic.sepChar);
		ab.equipWing(arr[0], arr, false, false);
        return 0;
    }

    /// <summary>
    /// Equips by path on a preview actor, with both flags false and no callbacks; an unknown id is
    /// ignored.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int previewActorEquip(IntPtr luaState)
    {
        uint actor = (uint)LuaDLL.lua_tonumber(luaState, 1);
        string path = LuaDLL.lua_tostring(luaState, 2);
        actorbase ab = baselogic.getPreActor(actor);
        if (ab == null)
        {
            return 0;
        }
        ab.equip(path, false, false, null, null);
        return 0;
    }

    /// <summary>
    /// Scene-actor counterpart of previewActorEquipWeapon. mRoot is not checked, so
    /// actorbase.equipWeapon receives the call whether or not the object has loaded.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int equipWeapon(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        int slot = (int)LuaDLL.lua_tonumber(luaState, 2);
        string path = LuaDLL.lua_tostring(luaState, 3);
        actorbase ab = baselogic.getActor(actor);
        if (ab == null)
        {
            return 0;
        }
        ab.equipWeapon(slot, path, true, false);
        return 0;
    }

    /// <summary>
    /// Scene-actor counterpart of previewActorEquipWing, with the same split on sepChar and true as
    /// the first flag.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int equipWing(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        string path = LuaDLL.lua_tostring(luaState, 2);
        actorbase ab = baselogic.getActor(actor);
        if (ab == null)
        {
            return 0;
        }
        string[] arr = path.Split(baselogic.sepChar);
		ab.equipWing(arr[0], arr, true, false);
        return 0;
    }

    /// <summary>
    /// Arguments: range, frequency and duration. Shakes the CG camera and passes its Animator
    /// along, whereas mainCameraShake shakes the main camera with a null Animator.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int demoCameraShake(IntPtr luaState)
    {
        float range = (float)LuaDLL.lua_tonumber(luaState, 1);
        float frequency = (float)LuaDLL.lua_tonumber(luaState, 2);
        float duration = (float)LuaDLL.lua_tonumber(luaState, 3);

        Animator am = baselogic.mCGCamera.GetComponent<Animator>();
        baselogic.GetShakePoint(am, baselogic.mCGCamera.transform, true, range, frequency, duration);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int mainCameraShake(IntPtr luaState)
    {
        float range = (float)LuaDLL.lua_tonumber(luaState, 1);
        float frequency = (float)LuaDLL.lua_tonumber(luaState, 2);
        float duration = (float)LuaDLL.lua_tonumber(luaState, 3);
        baselogic.GetShakePoint(null, baselogic.mCamera.transform, true, range, frequency, duration);
        return 0;
    }

    /// <summary>
    /// Switches the wing's renderer back on without touching the wing object's active state; an
    /// unknown name is ignored.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int demoEquipWing(IntPtr luaState)
    {
        string actorname = LuaDLL.lua_tostring(luaState, 1);
        actorbase ab = null;
        if (!baselogic.preloadCache.TryGetValue(actorname, out ab))
        {
            return 0;
        }
        ab.mWing.mRoot.renderer.enabled = true;

        return 0;
    }

    /// <summary>
    /// Equips by path on a scene actor, with the first flag true and no callbacks; an unknown id is
    /// ignored.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int equip(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        string path = LuaDLL.lua_tostring(luaState, 2);
        actorbase ab = baselogic.getActor(actor);
        if (ab == null)
        {
            return 0;
        }
        ab.equip(path, true, false, null, null);
        return 0;
    }

    /// <summary>
    /// Scene counterpart of previewActorUnEquip, passing true where the preview variant passes
    /// false.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int unEquip(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        string path = LuaDLL.lua_tostring(luaState, 2);
        actorbase ab = baselogic.getActor(actor);
        if (ab == null)
        {
            return 0;
        }
        ab.unequip(path, true, false);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int previewActorUnEquip(IntPtr luaState)
    {
        uint actor = (uint)LuaDLL.lua_tonumber(luaState, 1);
        string path = LuaDLL.lua_tostring(luaState, 2);
        actorbase ab = baselogic.getPreActor(actor);
        if (ab == null)
        {
            return 0;
        }
        ab.unequip(path, false, false);
        return 0;
    }


    /// <summary>
    /// Plays death for an actor. An actor still loading records mIsDeath so the state exists when
    /// it loads. A loaded actor goes through the hero component when the id is the hero's, and
    /// otherwise through its remoteactor.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int death(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        actorbase ab = baselogic.getActor(actor);
        if (ab == null)
        {
            return 0;
        }
        if (ab.mRoot == null)
        {
            ab.mIsDeath = true;
            return 0;
        }
        if (actor == pad.sHeroID)
        {
            pad.sHeroComp.death();
        }
        else
        {
            ab.mRemoteActor.death();
        }
        return 0;
    }

    /// <summary>
    /// Sends the "relive" message to every component on the root object; Unity's default
    /// SendMessage logs an error when none of them has such a method. Actors still loading are
    /// ignored rather than parked.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int relive(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);

        GameObject obj = baselogic.getActorObject(actor);

        if (obj == null)
        {
            return 0;
        }
        obj.SendMessage("relive");
        return 0;
    }

    /// <summary>
    /// Serializes every Lua argument, in order, into the shared baselogic.stream and sends it as
    /// the script protocol message on the shared socket. The stream is cleared first so nothing
    /// from the previous message remains in it.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int send(IntPtr luaState)
    {
        baselogic.stream.Clear();
        int count = LuaDLL.lua_gettop(luaState);
        for (int i = 1; i <= count; ++i)
        {
            luahelper.luaPushData(luaState, baselogic.stream, i);
        }
        scriptProtocol.sScriptProto.mBuffer = baselogic.stream;
        ZalroRia.socketclient.shareSocketClient().send(scriptProtocol.sScriptProto);

        return 0;
    }

    /// <summary>
    /// Packs the arguments the same way as send, but the message goes out through send2Center.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int send2Center(IntPtr luaState)
    {
        baselogic.stream.Clear();
        int count = LuaDLL.lua_gettop(luaState);
        for (int i = 1; i <= count; ++i)
        {
            luahelper.luaPushData(luaState, baselogic.stream, i);
        }
        scriptProtocol.sScriptProto.mBuffer = baselogic.stream;
        ZalroRia.socketclient.shareSocketClient().send2Center(scriptProtocol.sScriptProto);
        return 0;
    }

    /// <summary>
    /// Arguments: scene name and id. After the scene is created, any recording in progress is
    /// cancelled and its mute undone.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int createScene(IntPtr luaState)
    {
        string name = LuaDLL.lua_tostring(luaState, 1);
        uint id = (uint)LuaDLL.lua_tonumber(luaState, 2);

        baselogic.createScene(name, id);

        // Both tests are needed. Saved volumes alone may come from voice playback, which a scene
        // change leaves running; only an active recording is cancelled here.
        if (sEffectVolume != -1f && sIsRecording)
        {
            // The empty callback discards the result, so unlike recordStop no onRecordStop event
            // reaches Lua for this recording.
            YunVaImSDK.instance.RecordStopRequest(data => { });
            baselogic.soundEffectVolume = sEffectVolume;
            baselogic.musicVolume = sMusicVolume;

            baselogic.SetVolume(baselogic.soundEffectList, sEffectVolume);
            baselogic.SetVolume(baselogic.musicList, sMusicVolume);
            // Setting -1 marks that no saved volumes remain. endRecording then starts any clips
            // queued during the recording at the restored volume.
            sEffectVolume = -1;
            sMusicVolume = -1;
            endRecording();
        }

        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int clearScene(IntPtr luaState)
    {
        uint id = (uint)LuaDLL.lua_tonumber(luaState, 1);

        baselogic.clearScene(id);
        return 0;
    }

    /// <summary>
    /// The first 21 arguments are fixed. Every argument from the 22nd on is serialized into
    /// cbParam, which baselogic.createActorAsync hands to the Lua function named by cbMethodName.
    /// The name color is written into the shared baselogic.nameColor; Color is a struct, so the
    /// value passed is a copy.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int createActorAsync(IntPtr luaState)
    {
        string type = LuaDLL.lua_tostring(luaState, 1);
        long entityID = (long)LuaDLL.lua_tonumber(luaState, 2);
        string viewType = LuaDLL.lua_tostring(luaState, 3);
        string actorRes = LuaDLL.lua_tostring(luaState, 4);
        string equipRes = LuaDLL.lua_tostring(luaState, 5);
        string weaponRes = LuaDLL.lua_tostring(luaState, 6);
        string wingRes = LuaDLL.lua_tostring(luaState, 7);
        float posX = (float)LuaDLL.lua_tonumber(luaState, 8);
        float posY = (float)LuaDLL.lua_tonumber(luaState, 9);
        float dir = (float)LuaDLL.lua_tonumber(luaState, 10);
        float scale = (float)LuaDLL.lua_tonumber(luaState, 11);
        bool inBattle = LuaDLL.lua_toboolean(luaState, 12);
        float speed = (float)LuaDLL.lua_tonumber(luaState, 13);
        string name = LuaDLL.lua_tostring(luaState, 14);
        float r = (float)LuaDLL.lua_tonumber(luaState, 15);
        float g = (float)LuaDLL.lua_tonumber(luaState, 16);
        float b = (float)LuaDLL.lua_tonumber(luaState, 17);
        string nameBlood = LuaDLL.lua_tostring(luaState, 18);
        string nameRel = LuaDLL.lua_tostring(luaState, 19);
        string shader = LuaDLL.lua_tostring(luaState, 20);
        string cbMethodName = LuaDLL.lua_tostring(luaState, 21);
        int count = LuaDLL.lua_gettop(luaState);
        ByteArray cbParam = new ByteArray(128);
        for (int i = 22; i <= count; ++i)
        {
            luahelper.luaPushData(luaState, cbParam, i);
        }
        baselogic.nameColor.r = r;
        baselogic.nameColor.g = g;
        baselogic.nameColor.b = b;

        baselogic.createActorAsync(type, entityID, viewType, actorRes, equipRes, weaponRes, wingRes, posX, posY, dir, scale, inBattle, speed, name, baselogic.nameColor, nameBlood, nameRel, shader, cbMethodName, cbParam);
        return 0;
    }

    /// <summary>
    /// Drop counterpart of createActorAsync: 13 fixed arguments, callback values from the 14th on,
    /// and the same shared name color.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int createDropAsync(IntPtr luaState)
    {
        string type = LuaDLL.lua_tostring(luaState, 1);
        long entityID = (long)LuaDLL.lua_tonumber(luaState, 2);
        string viewType = LuaDLL.lua_tostring(luaState, 3);
        string actorRes = LuaDLL.lua_tostring(luaState, 4);
        float posX = (float)LuaDLL.lua_tonumber(luaState, 5);
        float posY = (float)LuaDLL.lua_tonumber(luaState, 6);
        float dir = (float)LuaDLL.lua_tonumber(luaState, 7);
        float scale = (float)LuaDLL.lua_tonumber(luaState, 8);
        string name = LuaDLL.lua_tostring(luaState, 9);
        float r = (float)LuaDLL.lua_tonumber(luaState, 10);
        float g = (float)LuaDLL.lua_tonumber(luaState, 11);
        float b = (float)LuaDLL.lua_tonumber(luaState, 12);
        string cbMethodName = LuaDLL.lua_tostring(luaState, 13);

        int count = LuaDLL.lua_gettop(luaState);
        ByteArray cbParam = new ByteArray(128);
        for (int i = 14; i <= count; ++i)
        {
            luahelper.luaPushData(luaState, cbParam, i);
        }

        baselogic.nameColor.r = r;
        baselogic.nameColor.g = g;
        baselogic.nameColor.b = b;
        baselogic.createDropActor(type, entityID, viewType, actorRes, posX, posY, dir, scale, name, baselogic.nameColor, cbMethodName, cbParam);
        return 0;
    }

    /// <summary>
    /// Stores the shader effect name on the actor and on each of its first two weapon slots that is
    /// filled. baselogic.setActorShader then applies it to each; an unknown id is ignored.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int setEntityShader(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        string shader = LuaDLL.lua_tostring(luaState, 2);

        actorbase ab = baselogic.getActor(actor);
        if (ab == null)
        {
            return 0;
        }
        ab.mShaderEftName = shader;
        baselogic.setActorShader(ab);
        if (ab.mWeapon[0] != null)
        {
            ab.mWeapon[0].mShaderEftName = shader;
            baselogic.setActorShader(ab.mWeapon[0]);
        }
        if (ab.mWeapon[1] != null)
        {
            ab.mWeapon[1].mShaderEftName = shader;
            baselogic.setActorShader(ab.mWeapon[1]);
        }
        return 0;
    }

    /// <summary>
    /// Preview-actor twin of setEntityShader, looked up by unsigned id.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int setPreviewShader(IntPtr luaState)
    {
        uint actor = (uint)LuaDLL.lua_tonumber(luaState, 1);
        string shader = LuaDLL.lua_tostring(luaState, 2);

        actorbase ab = baselogic.getPreActor(actor);
        if (ab == null)
        {
            return 0;
        }
        ab.mShaderEftName = shader;
        baselogic.setActorShader(ab);
		if (ab.mWeapon[0] != null)
		{
			ab.mWeapon[0].mShaderEftName = shader;
			baselogic.setActorShader(ab.mWeapon[0]);
		}
		if (ab.mWeapon[1] != null)
		{
			ab.mWeapon[1].mShaderEftName = shader;
			baselogic.setActorShader(ab.mWeapon[1]);
		}
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int destroyActor(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);

        baselogic.destroyActor(actor);
        return 0;
    }

    /// <summary>
    /// Arguments: x and z. y is set to 0 before baselogic.moveTarget may adjust the point in place.
    /// The adjusted x and z go back to Lua as two results.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int moveTarget(IntPtr luaState)
    {
        float x = (float)LuaDLL.lua_tonumber(luaState, 1);
        float z = (float)LuaDLL.lua_tonumber(luaState, 2);
        targetVector.Set(x, 0f, z);
        baselogic.moveTarget(ref targetVector);
        LuaDLL.lua_pushnumber(luaState, targetVector.x);
        LuaDLL.lua_pushnumber(luaState, targetVector.z);
        return 2;
    }

    /// <summary>
    /// Returns the remaining path as a Lua array of tables {x=..., y=...}. Points before the
    /// current path index are left out. With no path, or when the index is already at the end,
    /// nothing is returned and Lua sees nil. For a five-point path at index 2, the array has keys 1
    /// to 3 holding points 2 to 4.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int getPathList(IntPtr luaState)
    {
        ArrayList path = baselogic.getPathList();
        if (path == null)
        {
            return 0;
        }
        int index = baselogic.getPathIndex();
        if (index == path.Count)
        {
            return 0;
        }
        // The outer table stays on the stack below everything else; each iteration pushes an index
        // and an inner table above it.
        LuaDLL.lua_newtable(luaState);
        int i = 1;
        for (int j = index; j < path.Count; j++)
        {
            Vector3 nNext = (Vector3)path[j];
            LuaDLL.lua_pushnumber(luaState, i);
            LuaDLL.lua_newtable(luaState);
            LuaDLL.lua_pushstring(luaState, "x");
            LuaDLL.lua_pushnumber(luaState, nNext.x);
            // With the key and value pushed, the inner table sits at -3, so settable stores the
            // field in it and pops both.
            LuaDLL.lua_settable(luaState, -3);
            LuaDLL.lua_pushstring(luaState, "y");
            // The second coordinate is stored under "y" but holds the world z, matching the x, z
            // ground coordinates that the other movement calls use.
            LuaDLL.lua_pushnumber(luaState, nNext.z);
            LuaDLL.lua_settable(luaState, -3);
            // The stack is now outer table, index, inner table. settable at -3 stores outer[i] =
            // inner and leaves only the outer table.
            LuaDLL.lua_settable(luaState, -3);
            i++;
        }
        return 1;
    }

    /// <summary>
    /// The hero is recognized by its component's mEntityID and stopped through baselogic.stop. Any
    /// other id stops its remoteactor, and a missing object is ignored.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int stop(IntPtr luaState)
    {
        long id = (long)LuaDLL.lua_tonumber(luaState, 1);
        if (pad.sHeroComp != null && id == pad.sHeroComp.mEntityID)
        {
            baselogic.stop();
        }
        else
        {
            GameObject obj = baselogic.getActorObject(id);
            if (obj == null)
            {
                return 0;
            }
            remoteactor comp = obj.GetComponent<remoteactor>();
            comp.stop();
        }
        return 0;
    }

    /// <summary>
    /// Arguments: actor id, slot key and effect path. The effect object is found by the path
    /// "&lt;actor&gt;/&lt;slot object path&gt;/&lt;effect path&gt;". Its first particle system
    /// among itself and its children is stopped together with its children, and the object is
    /// destroyed at once.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int destroyBuffEffect(IntPtr luaState)
    {
        long agent = (long)LuaDLL.lua_tonumber(luaState, 1);
        string slot = LuaDLL.lua_tostring(luaState, 2);
        string path = LuaDLL.lua_tostring(luaState, 3);

        actorbase actor = baselogic.getActor(agent);
        if (actor == null)
        {
            return 0;
        }
        slotinfo info = actorslot.getSlotInfo(actor.mActor);
        if (info == null)
        {
            return 0;
        }
        // For example, actor 42, a slot whose entry in slotItem is S, and path fx give "42/S/fx".
        GameObject obj = actorbase.getSlotObject(agent.ToString() + "/" + info.slotItem[slot] + "/" + path);
        if (obj == null)
        {
            return 0;
        }
        ParticleSystem particle = obj.GetComponentInChildren<ParticleSystem>();
        if (particle != null)
        {
            particle.Stop(true);
        }
        UnityEngine.Object.DestroyImmediate(obj);
        return 0;
    }

    /// <summary>
    /// Attaches a buff effect at a slot. An actor still loading keeps one pending effect and slot
    /// in mBuffEffect and mBuffSlot, and a later call before loading replaces them.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int createActorBuffEffect(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        string slot = LuaDLL.lua_tostring(luaState, 2);
        string path = LuaDLL.lua_tostring(luaState, 3);
        actorbase ab = baselogic.getActor(actor);
        if (ab == null)
        {
            return 0;
        }
        if (ab.mRoot == null)
        {
            ab.mBuffEffect = path;
            ab.mBuffSlot = slot;
            return 0;
        }
        GameObject obj = ab.getBuffSlot(slot);
        baselogic.createActorEffect(obj, path, Vector3.zero, 0, baselogic.effShowType.DontDeal, null);
        return 0;
    }

    /// <summary>
    /// Optional arguments: time at 4, a CG flag at 5 and a scale at 6. Nil or missing values give
    /// 0, false and 0.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int createActorEffect(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        string slot = LuaDLL.lua_tostring(luaState, 2);
        string effect = LuaDLL.lua_tostring(luaState, 3);
        float time = 0f;
        if (!LuaDLL.lua_isnil(luaState, 4))
        {
            time = (float)LuaDLL.lua_tonumber(luaState, 4);
        }
        bool cg = false;
        if (!LuaDLL.lua_isnil(luaState, 5))
        {
            cg = LuaDLL.lua_toboolean(luaState, 5);
        }
        float scale = 0f;
        if (!LuaDLL.lua_isnil(luaState, 6))
        {
            scale = (float)LuaDLL.lua_tonumber(luaState, 6);
        }
        // A scale of 0 passes Vector3.zero; any other value becomes a uniform vector, so 2 gives
        // (2, 2, 2).
        Vector3 vec = scale == 0 ? Vector3.zero : new Vector3(scale, scale, scale);
        // The flag only picks the display type, CG or DontDeal; every other argument is the same
        // in both branches.
        if (!cg)
        {
            baselogic.createActorEffect(actor.ToString(), slot, effect, vec, time, baselogic.effShowType.DontDeal, null);
        }
        else
        {
            baselogic.createActorEffect(actor.ToString(), slot, effect, vec, time, baselogic.effShowType.CG, null);
        }
        return 0;
    }

    /// <summary>
    /// Creates an effect at an actor's slot. The actor id is passed as a string, and the time at
    /// argument 4 is optional.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int createSceneEffect(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        string slot = LuaDLL.lua_tostring(luaState, 2);
        string effect = LuaDLL.lua_tostring(luaState, 3);
        float time = 0f;
        if (!LuaDLL.lua_isnil(luaState, 4))
        {
            time = (float)LuaDLL.lua_tonumber(luaState, 4);
        }
        baselogic.createSceneEffect(actor.ToString(), slot, effect, time, baselogic.effShowType.DontDeal, null);
        return 0;
    }

    /// <summary>
    /// Arguments after the third are read by type. When the 4th is a number, it is the time, and a
    /// numeric 5th is a uniform scale; the next argument is then a callback name, and all after it
    /// are serialized as its parameters. When the 4th is not a number, it is the callback name. For
    /// example, (key, path, effect, 1.5, 2, "cb", v) gives time 1.5, scale (2, 2, 2), callback "cb"
    /// and v in the stream.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int createUIEffect(IntPtr luaState)
    {
        string key = LuaDLL.lua_tostring(luaState, 1);
        string path = LuaDLL.lua_tostring(luaState, 2);
        string effect = LuaDLL.lua_tostring(luaState, 3);
        float time = 0f;
        // When the 4th argument is a callback name, lua_tonumber yields 0 for it, so time stays 0.
        if (!LuaDLL.lua_isnil(luaState, 4))
        {
            time = (float)LuaDLL.lua_tonumber(luaState, 4);
        }
        string callback = string.Empty;
        ByteArray stream = new ByteArray(128);
        int nCount = LuaDLL.lua_gettop(luaState);
        // Stays zero when no scale is given.
        Vector3 scale = Vector3.zero;
        if (nCount > 3)
        {
            int nValueIndex = 0;
            if (LuaDLL.lua_isnumber(luaState, 4))
            {
                nValueIndex = 5;
                if (nCount > 4 && LuaDLL.lua_isnumber(luaState, 5))
                {
                    float s = (float)LuaDLL.lua_tonumber(luaState, 5);
                    scale = new Vector3(s, s, s);
                    nValueIndex++;
                }
            }
            else
            {
                nValueIndex = 4;
            }
            // A time, or a time and scale, with nothing after it leaves nValueIndex past the top,
            // so no callback is set.
            if (nValueIndex <= nCount)
            {
                callback = LuaDLL.lua_tostring(luaState, nValueIndex);
                for (int i = nValueIndex + 1; i <= nCount; ++i)
                {
                    luahelper.luaPushData(luaState, stream, i);
                }
            }
        }
        // The lambda keeps callback and stream. When the effect object is ready, it calls the
        // named Lua function with the serialized values; an empty name calls nothing.
        baselogic.createUIEffect(key, path, effect, scale, time, baselogic.effShowType.DontDeal,(GameObject obj)=>{
            if (callback != null && callback.Length > 0)
            {
                luahelper.callScript(callback, stream);
            }
        });
        return 0;
    }

    /// <summary>
    /// GameObject.Find returns only active objects, so an inactive object with that name is not
    /// destroyed.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int destroyObject(IntPtr luaState)
    {
        string path = LuaDLL.lua_tostring(luaState, 1);
        GameObject obj = GameObject.Find(path);
        if (obj == null)
        {
            return 0;
        }
        UnityEngine.Object.DestroyImmediate(obj);
        return 0;
    }

    /// <summary>
    /// Arguments: effect name, ground x and z, effect, then optional time, height offset and CG
    /// flag. The height is the terrain height at (x, z) plus the terrain's own y plus the offset.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int createSceneEffectEx(IntPtr luaState)
    {
        string name = LuaDLL.lua_tostring(luaState, 1);
        float x = (float)LuaDLL.lua_tonumber(luaState, 2);
        float z = (float)LuaDLL.lua_tonumber(luaState, 3);
        string effect = LuaDLL.lua_tostring(luaState, 4);
        float time = 0f;
        if (!LuaDLL.lua_isnil(luaState, 5))
        {
            time = (float)LuaDLL.lua_tonumber(luaState, 5);
        }
        float yOff = 0f;
        if (!LuaDLL.lua_isnil(luaState, 6))
        {
            yOff = (float)LuaDLL.lua_tonumber(luaState, 6);
        }
        baselogic.tempVec.Set(x, 0, z);
        // SampleHeight is relative to the terrain, so the terrain position is added. For example,
        // a sampled 3, a terrain y of -1 and an offset of 0.5 give 2.5.
        yOff = yOff + baselogic.terrain.SampleHeight(baselogic.tempVec) + baselogic.terrain.GetPosition().y;
        baselogic.tempVec.Set(x, yOff, z);
        bool cg = false;
        if (!LuaDLL.lua_isnil(luaState, 7))
        {
            cg = LuaDLL.lua_toboolean(luaState, 7);
        }
        baselogic.createSceneEffect(name, baselogic.tempVec, Quaternion.identity, Vector3.one, effect, time, cg ? baselogic.effShowType.CG : baselogic.effShowType.DontDeal, null);
        return 0;
    }

    /// <summary>
    /// The arguments after the actor id are the shown value and four type codes, passed through
    /// unchanged with slotHitText as the slot.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int battleTextEffect(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        uint value = (uint)LuaDLL.lua_tonumber(luaState, 2);
        uint hitType = (uint)LuaDLL.lua_tonumber(luaState, 3);
        uint defResult = (uint)LuaDLL.lua_tonumber(luaState, 4);
        uint aniType = (uint)LuaDLL.lua_tonumber(luaState, 5);
        uint adornType= (uint)LuaDLL.lua_tonumber(luaState, 6);
        baselogic.battleTextEffect(actor, slotHitText, value, hitType, defResult, aniType, adornType);
        return 0;
    }

    /// <summary>
    /// Passes the url and a Lua callback name to uiparent.openUrl.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int openUrl(IntPtr luaState)
    {
        string url = LuaDLL.lua_tostring(luaState, 1);
        string cbMethodName = LuaDLL.lua_tostring(luaState, 2);
        uiparent.openUrl(url,cbMethodName);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int openIosPayment(IntPtr luaState)
    {
        return 0;
    }

    /// <summary>
    /// Packs twelve Lua arguments into a call to unityCallSdkPay on the current Android activity,
    /// with true as the leading argument. The pay type is read as a number and sent as a string.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int openSDKPay(IntPtr luaState)
    {
        
        string serverID = LuaDLL.lua_tostring(luaState, 1);
        string servername = LuaDLL.lua_tostring(luaState, 2);
        // Truncated to an int first, so 3.0 becomes "3".
        int paytype = (int)LuaDLL.lua_tonumber(luaState, 3);
        string payid = paytype.ToString();
        string subject = LuaDLL.lua_tostring(luaState, 4);
        string body = LuaDLL.lua_tostring(luaState, 5);
        string amount = LuaDLL.lua_tostring(luaState, 6);
        string rolename = LuaDLL.lua_tostring(luaState, 7);
        string cporderid = LuaDLL.lua_tostring(luaState, 8);
        string cpprivateinfo = LuaDLL.lua_tostring(luaState, 9);
        string notifyuri = LuaDLL.lua_tostring(luaState, 10);
        string roleId = LuaDLL.lua_tostring(luaState, 11);
        string viplevel = LuaDLL.lua_tostring(luaState, 12);

        // The current activity is reached through the static currentActivity field of Unity's
        // UnityPlayer class.
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("unityCallSdkPay", true, serverID, servername, payid, subject, body, amount, rolename, cporderid, cpprivateinfo, notifyuri, roleId, viplevel);

        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int getLocalResVersion(IntPtr luaState)
    {
        LuaDLL.lua_pushstring(luaState, baselogic.localResVersion);
        return 1;
    }

    /// <summary>
    /// Asks the Android activity to switch accounts through unityCallSdkAccountSwitch, passing true
    /// and the server type.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int switchAccount(IntPtr luaState)
    {
        string serverType = LuaDLL.lua_tostring(luaState, 1);
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("unityCallSdkAccountSwitch", true, serverType);
        return 0;
    }

    /// <summary>
    /// Always pushes "android", whatever platform the game runs on.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int getPlatformName(IntPtr luaState)
    {
        LuaDLL.lua_pushstring(luaState, "android");
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int callLogin(IntPtr luaState)
    {
        baselogic.androidCallSdkLogin();
        return 0;
    }

	/// <summary>
	/// Advances every pick-up animation by one frame. It is not in the Lua table built by
	/// registerFunc, and the pick effects move only as often as it is called. Finished animations
	/// are collected first and removed afterwards, because removing from mPickObj inside the index
	/// loop would skip the next entry.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static void onUpdate()
	{
		
        mPickTomb.Clear();
		//处理飘动特效
		for(int i=0; i<mPickObj.Count; ++i)
		{
			pickani tmpani = mPickObj[i] as pickani;
			if(tmpani.onUpdate() == true)
			{
				mPickTomb.Add(tmpani);
			}
		}

		for(int i=0; i<mPickTomb.Count; ++i)
		{
            pickani tmpani = mPickTomb[i] as pickani;
            // The one-second delay keeps the effect visible at its final spot before the object is
            // destroyed.
            GameObject.Destroy(tmpani.obj, 1.0f);
            mPickObj.Remove(tmpani);
        }
	}
	
	/// <summary>
	/// Arguments: source actor, destination actor, effect path, speed and height. A new object
	/// named "&lt;source name&gt;_pick" is placed at the source's pose, with a child slot carrying
	/// the effect, and a pickani flies it to the destination. A speed or height of 0 or less uses
	/// the pickani defaults.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int pickAni(IntPtr luaState)
	{
		long agent = (long)LuaDLL.lua_tonumber(luaState, 1);
		long dest = (long)LuaDLL.lua_tonumber(luaState, 2);
		string path = LuaDLL.lua_tostring(luaState, 3);
        float speed = (float)LuaDLL.lua_tonumber(luaState, 4);
        float height = (float)LuaDLL.lua_tonumber(luaState, 5);
        
        GameObject agentObj = baselogic.getActorObject(agent);
        GameObject destObj = baselogic.getActorObject(dest);
        if ( agentObj == null )
        {
			return 0;
		}
		if (destObj == null)
		{
			return 0;
		}

        // The builder is shared through actorbase, so it is reset before use.
        actorbase.textBuilder.Length = 0;
        actorbase.textBuilder.Append(agentObj.name);
        actorbase.textBuilder.Append("_pick");
        GameObject pickObj = new GameObject(actorbase.textBuilder.ToString());

        pickObj.transform.position = agentObj.transform.position;
        pickObj.transform.rotation = agentObj.transform.rotation;

		GameObject slot=new GameObject(slotDropEffect);
		slot.transform.parent = pickObj.transform;
		slot.transform.localPosition = Vector3.zero;
		// The effect is attached to the child slot object at zero offset, so it travels with
		// pickObj.
		baselogic.createActorEffect(slot, path, Vector3.zero, 0, baselogic.effShowType.DontDeal, null);
		pickani tmpAni = new pickani(speed,height);
		tmpAni.obj = pickObj;
		tmpAni.target = destObj;
        mPickObj.Add(tmpAni);
		return 0;
	}

    /// <summary>
    /// Arguments: actor id, start x and y, end x and y. An actor still loading stores both points
    /// with mDropAni set; a loaded one starts the drop animation now.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int dropAni(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        float sx = (float)LuaDLL.lua_tonumber(luaState, 2);
        float sy = (float)LuaDLL.lua_tonumber(luaState, 3);
        float ex = (float)LuaDLL.lua_tonumber(luaState, 4);
        float ey = (float)LuaDLL.lua_tonumber(luaState, 5);
        actorbase ab = baselogic.getActor(actor);
        if (ab == null)
        {
            return 0;
        }
        if (ab.mRoot == null)
        {
            ab.mDropSrc = new Vector2(sx, sy);
            ab.mDropDes = new Vector2(ex, ey);
            ab.mDropAni = true;
            return 0;
        }
        ab.dropAni(new Vector2(sx, sy), new Vector2(ex, ey));
        return 0;
    }

    /// <summary>
    /// Pushes the ground x and z of a loaded actor; an unknown or loading actor returns nothing.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int getActorPosition(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        actorbase ab = baselogic.getActor(actor);
        if (ab == null)
        {
            return 0;
        }
        if (ab.mRoot == null)
        {
            return 0;
        }
        LuaDLL.lua_pushnumber(luaState, ab.mRoot.transform.position.x);
        LuaDLL.lua_pushnumber(luaState, ab.mRoot.transform.position.z);
        return 2;
    }

    /// <summary>
    /// Pushes the yaw in degrees, which Unity reports in the range 0 to 360. An unknown actor is
    /// logged and also yields 0.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int getActorDirection(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        actorbase ab = baselogic.getActor(actor);
        if (ab == null)
        {
            MonoBehaviour.print("角色 - " + actor + " 没有找到");
            LuaDLL.lua_pushnumber(luaState, 0);
            return 1;
        }
        // The actor may be registered before its object exists; it then has no direction yet and
        // also returns 0.
        if (ab.mRoot == null)
        {
            LuaDLL.lua_pushnumber(luaState, 0);
            return 1;
        }
        float angle = ab.mRoot.transform.rotation.eulerAngles.y;
        LuaDLL.lua_pushnumber(luaState, angle);
        return 1;
    }

    /// <summary>
    /// Turns the actor to face away from the given x, z direction, because LookRotation receives
    /// the negated vector. For example, (1, 0) makes the actor face negative x, a yaw of 270.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int setActorDirection(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        float sx = (float)LuaDLL.lua_tonumber(luaState, 2);
        float sz = (float)LuaDLL.lua_tonumber(luaState, 3);
        GameObject obj = baselogic.getActorObject(actor);
        if (obj == null)
        {
            return 0;
        }
        Vector3 dir = new Vector3(sx, 0, sz);
        obj.transform.rotation = Quaternion.LookRotation(-dir.normalized);
        return 0;
    }

    /// <summary>
    /// Only the local y angle changes; x and z keep their current values.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int setActorEulerAngles(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        float angleY = (float)LuaDLL.lua_tonumber(luaState, 2);
        GameObject obj = baselogic.getActorObject(actor);
        if (obj == null)
        {
            return 0;
        }
        Vector3 euler = obj.transform.localEulerAngles;
        euler.y = angleY;
        obj.transform.localEulerAngles = euler;
        return 0;
    }
	
	/// <summary>
	/// Like setActorEulerAngles, but for the local x angle.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int setActorEulerXAngles(IntPtr luaState)
	{
		long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
		float angleX = (float)LuaDLL.lua_tonumber(luaState, 2);
		GameObject obj = baselogic.getActorObject(actor);
		if (obj == null)
		{
			return 0;
		}
		Vector3 euler = obj.transform.localEulerAngles;
		euler.x = angleX;
		obj.transform.localEulerAngles = euler;
		return 0;
	}
	
	/// <summary>
	/// Like setActorEulerAngles, but for the local z angle.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int setActorEulerZAngles(IntPtr luaState)
	{
		long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
		float angleZ = (float)LuaDLL.lua_tonumber(luaState, 2);
		GameObject obj = baselogic.getActorObject(actor);
		if (obj == null)
		{
			return 0;
		}
		Vector3 euler = obj.transform.localEulerAngles;
		euler.z = angleZ;
		obj.transform.localEulerAngles = euler;
		return 0;
	}

    /// <summary>
    /// Assigns a named controller to the Animator of an object found by name. A missing object,
    /// controller or Animator is ignored.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int setAnimator(IntPtr luaState)
    {
        string name = LuaDLL.lua_tostring(luaState, 1);
        string controllerName = LuaDLL.lua_tostring(luaState, 2);
        GameObject obj = GameObject.Find(name);
        if (obj == null)
        {
            return 0;
        }
        RuntimeAnimatorController rc = baselogic.getController(controllerName);
        if (rc == null)
        {
            return 0;
        }
        Animator am = obj.GetComponent<Animator>();
        if (am == null)
        {
            return 0;
        }
        am.runtimeAnimatorController = rc;
        return 0;
    }

    /// <summary>
    /// Plays the named state on the object's Animator; a missing object or Animator is ignored.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int runAnimation(IntPtr luaState)
    {
        string name = LuaDLL.lua_tostring(luaState, 1);
        string action = LuaDLL.lua_tostring(luaState, 2);
        GameObject obj = GameObject.Find(name);
        if (obj == null)
        {
            return 0;
        }
        Animator am = obj.GetComponent<Animator>();
        if (am == null)
        {
            return 0;
        }
        am.Play(action);
        return 0;
    }

    /// <summary>
    /// Removes the controller from the named object's Animator.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int clearAnimator(IntPtr luaState)
    {
        string name = LuaDLL.lua_tostring(luaState, 1);
        GameObject obj = GameObject.Find(name);
        if (obj == null)
        {
            return 0;
        }
        Animator am = obj.GetComponent<Animator>();
        if (am == null)
        {
            return 0;
        }
        am.runtimeAnimatorController = null;
        return 0;
    }

    /// <summary>
    /// Takes no arguments; freezes the local hero, always passing 0.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int freezing(IntPtr luaState)
    {
        pad.sHeroComp.freezing(0f);
        return 0;
    }

    /// <summary>
    /// An actor still loading records mInBattle = true. Otherwise the hero goes through its
    /// component and other actors through remoteactor.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int enterBattle(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        actorbase ab = baselogic.getActor(actor);
        if (ab == null)
        {
            return 0;
        }
        if (ab.mRoot == null)
        {
            ab.mInBattle = true;
            return 0;
        }
        if (actor == pad.sHeroID)
        {
            pad.sHeroComp.enterBattle();
        }
        else
        {
            ab.mRemoteActor.enterBattle();
        }
        return 0;
    }

    /// <summary>
    /// Mirror of enterBattle. An enter followed by a leave, both before loading, leaves mInBattle
    /// false.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int leaveBattle(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        actorbase ab = baselogic.getActor(actor);
        if (ab == null)
        {
            return 0;
        }
        if (ab.mRoot == null)
        {
            ab.mInBattle = false;
            return 0;
        }
        if (actor == pad.sHeroID)
        {
            pad.sHeroComp.leaveBattle();
        }
        else
        {
            ab.mRemoteActor.leaveBattle();
        }
        return 0;
    }

    /// <summary>
    /// Parks mCollect = true for a loading actor; otherwise it enters the collect state through the
    /// hero or remote component.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int enterCollect(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        actorbase ab = baselogic.getActor(actor);
        if (ab == null)
        {
            return 0;
        }
        if (ab.mRoot == null)
        {
            ab.mCollect = true;
            return 0;
        }
        if (actor == pad.sHeroID)
        {
            pad.sHeroComp.enterCollect();
        }
        else
        {
            ab.mRemoteActor.enterCollect();
        }
        return 0;
    }

    /// <summary>
    /// Parks mKneel = true for a loading actor; otherwise the hero or remote component enters the
    /// state.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int enterKneel(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        actorbase ab = baselogic.getActor(actor);
        if (ab == null)
        {
            return 0;
        }
        if (ab.mRoot == null)
        {
            ab.mKneel = true;
            return 0;
        }
        if (actor == pad.sHeroID)
        {
            pad.sHeroComp.enterKneel();
        }
        else
        {
            ab.mRemoteActor.enterKneel();
        }
        return 0;
    }

    /// <summary>
    /// Mirror of enterCollect, parking mCollect = false.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int leaveCollect(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        actorbase ab = baselogic.getActor(actor);
        if (ab == null)
        {
            return 0;
        }
        if (ab.mRoot == null)
        {
            ab.mCollect = false;
            return 0;
        }
        if (actor == pad.sHeroID)
        {
            pad.sHeroComp.leaveCollect();
        }
        else
        {
            ab.mRemoteActor.leaveCollect();
        }
        return 0;
    }

    /// <summary>
    /// Checks the hero id before any lookup. Other actors must already have an object, since
    /// nothing is parked.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int enterHold(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        if (actor == pad.sHeroID)
        {
            pad.sHeroComp.enterHold();
        }
        else
        {
            GameObject obj = baselogic.getActorObject(actor);
            if (obj == null)
            {
                return 0;
            }
            remoteactor comp = obj.GetComponent<remoteactor>();
            comp.enterHold();
        }
        return 0;
    }

    /// <summary>
    /// Mirror of enterHold.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int leaveHold(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        if (actor == pad.sHeroID)
        {
            pad.sHeroComp.leaveHold();
        }
        else
        {
            GameObject obj = baselogic.getActorObject(actor);
            if (obj == null)
            {
                return 0;
            }
            remoteactor comp = obj.GetComponent<remoteactor>();
            comp.leaveHold();
        }
        return 0;
    }

    /// <summary>
    /// Shows the selection effect at the given scale on a loaded actor through its remoteactor,
    /// whether or not the id is the hero's.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int selectEntity(IntPtr luaState)
    {
        
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        string effect = LuaDLL.lua_tostring(luaState, 2);
        float scale = (float)LuaDLL.lua_tonumber(luaState, 3);
        actorbase ab = baselogic.getActor(actor);
        if (ab == null)
        {
            return 0;
        }
        if (ab.mRoot == null)
        {
            return 0;
        }
        ab.mRemoteActor.select(effect, scale);
        return 0;
    }

    /// <summary>
    /// Removes the selection from a loaded actor through its remoteactor.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int unSelectEntity(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        actorbase ab = baselogic.getActor(actor);
        if (ab == null)
        {
            return 0;
        }
        if (ab.mRoot == null)
        {
            return 0;
        }
        ab.mRemoteActor.unSelect();
        return 0;
    }

    /// <summary>
    /// Shows a message over a loaded actor. The optional third argument names a layer and defaults
    /// to an empty string.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int talk(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        string msg = LuaDLL.lua_tostring(luaState, 2);
        string layer = string.Empty;
        if (!LuaDLL.lua_isnil(luaState, 3))
        {
            layer = LuaDLL.lua_tostring(luaState, 3);
        }
        actorbase ab = baselogic.getActor(actor);
        if (ab == null)
        {
            return 0;
        }
        if (ab.mRoot == null)
        {
            return 0;
        }
        ab.mRemoteActor.talk(msg, layer);
        return 0;
    }

    /// <summary>
    /// Pushes the moving flag from the hero component for the hero and from remoteactor otherwise.
    /// A missing or loading actor returns nothing.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int isMoveState(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        actorbase ab = baselogic.getActor(actor);
        if (ab == null)
        {
            return 0;
        }
        if (ab.mRoot == null)
        {
            return 0;
        }
        if (actor == pad.sHeroID)
        {
            LuaDLL.lua_pushboolean(luaState, pad.sHeroComp.isMoving());
        }
        else
        {
            LuaDLL.lua_pushboolean(luaState, ab.mRemoteActor.isMoving());
        }
        return 1;
    }

    /// <summary>
    /// A target id of 0 passes null to lookAt. Any other id whose object does not exist cancels the
    /// call.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int lookAt(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        long target = (long)LuaDLL.lua_tonumber(luaState, 2);
        actorbase ab = baselogic.getActor(actor);
        if (ab == null)
        {
            return 0;
        }
        if (ab.mRoot == null)
        {
            return 0;
        }
        GameObject targetObj = null;
        if (target != 0)
        {
            targetObj = baselogic.getActorObject(target);
            if (targetObj == null)
            {
                return 0;
            }
        }
        ab.mRemoteActor.lookAt(targetObj);
        return 0;
    }

    /// <summary>
    /// A loading actor keeps the speed in mSpeed; otherwise it is written straight into the mSpeed
    /// of the hero's or the remote component.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int setSpeed(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        float speed = (float)LuaDLL.lua_tonumber(luaState, 2);
        actorbase ab = baselogic.getActor(actor);
        if (ab == null)
        {
            return 0;
        }
        if (ab.mRoot == null)
        {
            ab.mSpeed = speed;
            return 0;
        }
        if (actor == pad.sHeroID)
        {
            pad.sHeroComp.mSpeed = speed;
        }
        else
        {
            ab.mRemoteActor.mSpeed = speed;
        }
        return 0;
    }

    /// <summary>
    /// Arguments: actor, name, r, g, b, then the blood and rel strings. The color goes through the
    /// shared baselogic.nameColor. An actor still loading stores the name, color and both strings
    /// on actorbase.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int hangName(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        string name = LuaDLL.lua_tostring(luaState, 2);
        float r = (float)LuaDLL.lua_tonumber(luaState, 3);
        float g = (float)LuaDLL.lua_tonumber(luaState, 4);
        float b = (float)LuaDLL.lua_tonumber(luaState, 5);
        string blood = LuaDLL.lua_tostring(luaState, 6);
        string rel = LuaDLL.lua_tostring(luaState, 7);
        actorbase ab = baselogic.getActor(actor);
        if (ab == null)
        {
            return 0;
        }
        baselogic.nameColor.r = r;
        baselogic.nameColor.g = g;
        baselogic.nameColor.b = b;
        if (ab.mRoot == null)
        {
            ab.mColor = baselogic.nameColor;
            ab.mName = name;
            ab.mNameBlood = blood;
            ab.mNameRel = rel;
            return 0;
        }
        if (actor == pad.sHeroID)
        {
            pad.sHeroComp.hangName(name, baselogic.nameColor, blood, rel);
        }
        else
        {
            ab.mRemoteActor.hangName(name, baselogic.nameColor, blood, rel);
        }
        return 0;
    }

    /// <summary>
    /// Argument 6 decides the style. A string selects one of five fonts by key, and the color stays
    /// white. Anything else is read as r, g, b from arguments 6 to 8, with no font. An unknown font
    /// key leaves the font null.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int hangTitle(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        string label = LuaDLL.lua_tostring(luaState, 2);
        int pri = (int)LuaDLL.lua_tonumber(luaState, 3);
        string icon = LuaDLL.lua_tostring(luaState, 4);
        string text = LuaDLL.lua_tostring(luaState, 5);
        // A nil text becomes the empty nullText.
        if (text == null)
        {
            text = nullText;
        }
        UIFont font = null;
        // Starts white with alpha 1; only r, g and b are replaced, so alpha stays 1.
        Color color = Color.white;
        if (LuaDLL.lua_type(luaState, 6) == LuaTypes.LUA_TSTRING)
        {
            string fontName = LuaDLL.lua_tostring(luaState, 6);
            if (fontName == "pt")
            {
                font = baselogic.mPTFont;
            }
            else if (fontName == "bj")
            {
                font = baselogic.mBJFont;
            }
            else if (fontName == "hx")
            {
                font = baselogic.mHXFont;
            }
            else if (fontName == "zy")
            {
                font = baselogic.mZYFont;
            }
            else if (fontName == "zm")
            {
                font = baselogic.mZMFont;
            }
        }
        else
        {
            color.r = (float)LuaDLL.lua_tonumber(luaState, 6);
            color.g = (float)LuaDLL.lua_tonumber(luaState, 7);
            color.b = (float)LuaDLL.lua_tonumber(luaState, 8);
        }
        baselogic.hangTitle(actor, label, pri, icon, text, font, color, null);
        return 0;
    }

    /// <summary>
    /// Removes the title with the given label, passing false as the cross-rank flag.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int unHangTitle(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        string label = LuaDLL.lua_tostring(luaState, 2);
        baselogic.unHangTitle(actor, label, false);
        return 0;
    }

    /// <summary>
    /// A stage is read only when exactly three arguments are passed; otherwise it is 0.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int hangHPBar(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        float hp = (float)LuaDLL.lua_tonumber(luaState, 2);
        int stage = 0;
        int count = LuaDLL.lua_gettop(luaState);
        if (count == 3)
        {
            stage = (int)LuaDLL.lua_tonumber(luaState, 3);
        }
        baselogic.hangHPBar(actor, hp, stage);
        return 0;
    }

    /// <summary>
    /// Same argument rules as hangHPBar, passed on to IncHPHangHPBar.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int IncHPHangHPBar(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        float hp = (float)LuaDLL.lua_tonumber(luaState, 2);
        int stage = 0;
        int count = LuaDLL.lua_gettop(luaState);
        if (count == 3)
        {
            stage = (int)LuaDLL.lua_tonumber(luaState, 3);
        }
        baselogic.IncHPHangHPBar(actor, hp, stage);
        return 0;
    }

    /// <summary>
    /// Shows "&lt;union&gt; &lt;title&gt;" under the label "Label", with priority 1 and the color
    /// (0, 0.75, 1), and passes crossRankName along.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int hangUnionTitle(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        string unionName = LuaDLL.lua_tostring(luaState, 2);
        string title = LuaDLL.lua_tostring(luaState, 3);
        string crossRankName = LuaDLL.lua_tostring(luaState, 4);
        baselogic.hangTitle(actor, "Label", 1, null, unionName + " " + title, null, new Color(0f, 0.75f, 1f), crossRankName);
        return 0;
    }

    /// <summary>
    /// Removes the "Label" title. An optional second argument is passed as the cross-rank flag and
    /// is false when nil.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int unhangUnionTitle(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        bool unhangCrossRank = false;
        if (!LuaDLL.lua_isnil(luaState, 2))
        {
            unhangCrossRank = LuaDLL.lua_toboolean(luaState, 2);
        }
        baselogic.unHangTitle(actor, "Label", unhangCrossRank);
        return 0;
    }

    /// <summary>
    /// Clears the cross-rank display of a loaded actor through localactor when the root has one,
    /// and otherwise through remoteactor.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int unhangCrossRank(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        actorbase ab = baselogic.getActor(actor);
        if (ab == null || ab.mRoot == null)
        {
            return 0;
        }
        localactor local = ab.mRoot.GetComponent<localactor>();
        if (local != null)
        {
            local.hangCrossRank(null, null);
        }
        else
        {
            remoteactor remote = ab.mRoot.GetComponent<remoteactor>();
            remote.hangCrossRank(null, null);
        }
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int unFreezing(IntPtr luaState)
    {
        // Starts the hero component's unFreezing coroutine on that component, with 0 as its
        // argument.
        pad.sHeroComp.StartCoroutine(pad.sHeroComp.unFreezing(0f));
        return 0;
    }

    /// <summary>
    /// Places a preview model for a UI window. The window's widget supplies the position, the
    /// offsets are added, z is pushed 1 further, and the model scale is adjusted to the UI root.
    /// Arguments from the 14th on become callback values for cbMethodName.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int preview(IntPtr luaState)
    {
        string parent = LuaDLL.lua_tostring(luaState, 1);
        uint id = (uint)LuaDLL.lua_tonumber(luaState, 2);
        string resName = LuaDLL.lua_tostring(luaState, 3);
        string equipRes = LuaDLL.lua_tostring(luaState, 4);
        string weaponRes = LuaDLL.lua_tostring(luaState, 5);
        string wingRes = LuaDLL.lua_tostring(luaState, 6);
        float offsetX = (float)LuaDLL.lua_tonumber(luaState, 7);
        float offsetY = (float)LuaDLL.lua_tonumber(luaState, 8);
        float z = (float)LuaDLL.lua_tonumber(luaState, 9);
        float ry = (float)LuaDLL.lua_tonumber(luaState, 10);
        float scale = (float)LuaDLL.lua_tonumber(luaState, 11);
        string shaderEffect = LuaDLL.lua_tostring(luaState, 12);
        string cbMethodName = LuaDLL.lua_tostring(luaState, 13);
        int count = LuaDLL.lua_gettop(luaState);
        ByteArray cbParam = new ByteArray(128);
        for (int i = 14; i <= count; ++i)
        {
            luahelper.luaPushData(luaState, cbParam, i);
        }
        // Looks the window up by path; a missing window, or one without a UIWidget, is logged and
        // ignored.
        GameObject windowObj = windowfunction.getWindowObject(parent);
        if (windowObj == null)
        {
            MonoBehaviour.print("窗口对象 - " + parent + "没有找到");
            return 0;
        }
        UIWidget widget = windowObj.GetComponent<UIWidget>();
        if (widget == null)
        {
            MonoBehaviour.print("窗口对象 - " + parent + "类型错误");
            return 0;
        }
        Vector3 pos = widget.transform.position;
        float yOff = 0f;
        UIRoot root = UnityEngine.Object.FindObjectOfType<UIRoot>();
        float scaleFactor = 1f;
        // Without a UIRoot, the scale factor stays 1 and no vertical offset applies.
        if (root != null)
        {
            float rootScale = root.transform.localScale.x;
            // The factor is the root's x scale divided by 0.0033, so it is 1 when the root scale
            // is 0.0033 and 0.5 when it is 0.00165.
            scaleFactor = rootScale / 0.0033f;
            // Lowers the point by half the widget height in world units; a 200-high widget under a
            // root scaled 0.0033 moves it down 0.33.
            yOff = -widget.height * 0.5f * rootScale;
        }
        baselogic.previewActor(widget, id, resName, equipRes, weaponRes, wingRes, pos.x + offsetX, pos.y + offsetY + yOff, z + 1f, ry, scale * scaleFactor, shaderEffect, cbMethodName, cbParam);
        return 0;
    }

    /// <summary>
    /// Destroys the preview actor and also the precious object named "&lt;id&gt;_baoju".
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int unPreview(IntPtr luaState)
    {
        uint id = (uint)LuaDLL.lua_tonumber(luaState, 1);
        baselogic.destroyPreview(id);
        baselogic.destroyPrecious(id.ToString() + "_baoju");
        return 0;
    }

    /// <summary>
    /// Pushes the terrain's x and z size, truncated to integers.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int getSceneSize(IntPtr luaState)
    {
        int x = (int)baselogic.terrain.terrainData.size.x;
        int z = (int)baselogic.terrain.terrainData.size.z;
        LuaDLL.lua_pushnumber(luaState, x);
        LuaDLL.lua_pushnumber(luaState, z);
        return 2;
    }

    /// <summary>
    /// Reads duration, x, y and z from the four slots after the command at index and builds a local
    /// move. With relative set, the vector is an offset from where the move starts rather than a
    /// target.
    /// </summary>
    static Tweener actionMove(IntPtr luaState, int index, Transform trans, Ease ease, bool relative)
    {
        float duration = (float)LuaDLL.lua_tonumber(luaState, index + 1);
        float x = (float)LuaDLL.lua_tonumber(luaState, index + 2);
        float y = (float)LuaDLL.lua_tonumber(luaState, index + 3);
        float z = (float)LuaDLL.lua_tonumber(luaState, index + 4);
        Tweener tween = trans.DOLocalMove(new Vector3(x, y, z), duration, false);
        tween.SetEase(ease);
        if (relative)
        {
            tween.SetRelative();
        }
        return tween;
    }

    /// <summary>
    /// Reads the same four slots as actionMove. runAction passes RotateMode.Fast for the "to"
    /// commands and LocalAxisAdd for the "by" commands.
    /// </summary>
    static Tweener actionRotate(IntPtr luaState, int index, Transform trans, Ease ease, RotateMode mode)
    {
        float duration = (float)LuaDLL.lua_tonumber(luaState, index + 1);
        float x = (float)LuaDLL.lua_tonumber(luaState, index + 2);
        float y = (float)LuaDLL.lua_tonumber(luaState, index + 3);
        float z = (float)LuaDLL.lua_tonumber(luaState, index + 4);
        Tweener tween = trans.DORotate(new Vector3(x, y, z), duration, mode);
        tween.SetEase(ease);
        return tween;
    }

    /// <summary>
    /// Arguments: a slot object path, a loop count, then commands, each followed by its values.
    /// Every command adds one tween, interval or callback to a DOTween sequence, and index advances
    /// past the command and its values. An unknown command raises a Lua error. On success, the new
    /// sequence id is returned.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int runAction(IntPtr luaState)
    {
        string path = LuaDLL.lua_tostring(luaState, 1);
        // Converted through int, so a negative count keeps its bit pattern, and the cast back to
        // int in SetLoops restores it. -1 arrives as -1, which DOTween takes as infinite loops.
        uint loops = (uint)(int)LuaDLL.lua_tonumber(luaState, 2);
        GameObject obj = actorbase.getSlotObject(path);
        if (obj == null)
        {
            return 0;
        }
        uirunarg arg = obj.GetComponent<uirunarg>();
        if (arg == null)
        {
            arg = obj.AddComponent<uirunarg>();
        }
        // Resets the callbacks stored on the object's uirunarg before this sequence registers its
        // own.
        arg.clear();
        int count = LuaDLL.lua_gettop(luaState);
        Transform trans = obj.transform;
        Sequence seq = DOTween.Sequence();
        int index = 3;
        // A command in the last position has no room for values and is not read. For example,
        // ("ui/a", 1, "delay", 0.5, "moveto", 1, 0, 10, 0) has nine arguments: delay moves index
        // from 3 to 5, and moveto from 5 to 10. The result is a 0.5-second pause, then a
        // one-second move to (0, 10, 0).
        while (index < count)
        {
            string cmd = LuaDLL.lua_tostring(luaState, index);
            int argCount = 0;
            switch (cmd)
            {
                case "delay":
                    seq.AppendInterval((float)LuaDLL.lua_tonumber(luaState, index + 1));
                    argCount = 1;
                    break;
                case "scaleto":
                case "elasticout:scaleto":
                    {
                        float duration = (float)LuaDLL.lua_tonumber(luaState, index + 1);
                        float scale = (float)LuaDLL.lua_tonumber(luaState, index + 2);
                        // x and y take the scale, while z is set to 0.
                        Tweener tween = trans.DOScale(new Vector3(scale, scale, 0f), duration);
                        if (cmd == "elasticout:scaleto")
                        {
                            tween.SetEase(Ease.OutElastic);
                        }
                        seq.Append(tween);
                        argCount = 2;
                    }
                    break;
                case "moveto":
                    seq.Append(actionMove(luaState, index, trans, Ease.Linear, false));
                    argCount = 4;
                    break;
                case "sinein:moveto":
                    seq.Append(actionMove(luaState, index, trans, Ease.InSine, false));
                    argCount = 4;
                    break;
                case "sineout:moveto":
                    seq.Append(actionMove(luaState, index, trans, Ease.OutSine, false));
                    argCount = 4;
                    break;
                case "sineinout:moveto":
                    seq.Append(actionMove(luaState, index, trans, Ease.InOutSine, false));
                    argCount = 4;
                    break;
                case "moveby":
                    seq.Append(actionMove(luaState, index, trans, Ease.Linear, true));
                    argCount = 4;
                    break;
                case "sinein:moveby":
                    seq.Append(actionMove(luaState, index, trans, Ease.InSine, true));
                    argCount = 4;
                    break;
                case "sineout:moveby":
                    seq.Append(actionMove(luaState, index, trans, Ease.OutSine, true));
                    argCount = 4;
                    break;
                case "sineinout:moveby":
                    seq.Append(actionMove(luaState, index, trans, Ease.InOutSine, true));
                    argCount = 4;
                    break;
                case "rotateto":
                    seq.Append(actionRotate(luaState, index, trans, Ease.Linear, RotateMode.Fast));
                    argCount = 4;
                    break;
                case "rotateby":
                    seq.Append(actionRotate(luaState, index, trans, Ease.Linear, RotateMode.LocalAxisAdd));
                    argCount = 4;
                    break;
                case "sinein:rotateto":
                    seq.Append(actionRotate(luaState, index, trans, Ease.InSine, RotateMode.Fast));
                    argCount = 4;
                    break;
                case "sinein:rotateby":
                    seq.Append(actionRotate(luaState, index, trans, Ease.InSine, RotateMode.LocalAxisAdd));
                    argCount = 4;
                    break;
                case "sineout:rotateto":
                    seq.Append(actionRotate(luaState, index, trans, Ease.OutSine, RotateMode.Fast));
                    argCount = 4;
                    break;
                case "sineout:rotateby":
                    seq.Append(actionRotate(luaState, index, trans, Ease.OutSine, RotateMode.LocalAxisAdd));
                    argCount = 4;
                    break;
                case "sineinout:rotateto":
                    seq.Append(actionRotate(luaState, index, trans, Ease.InOutSine, RotateMode.Fast));
                    argCount = 4;
                    break;
                case "sineinout:rotateby":
                    seq.Append(actionRotate(luaState, index, trans, Ease.InOutSine, RotateMode.LocalAxisAdd));
                    argCount = 4;
                    break;
                case "callback":
                    {
                        string cbName = LuaDLL.lua_tostring(luaState, index + 1);
                        ByteArray cbParam = new ByteArray(128);
                        luahelper.luaPushData(luaState, cbParam, index + 2);
                        // Only the one value after the callback name is serialized, so callback
                        // takes exactly two values. arg.add returns the function the sequence
                        // runs.
                        seq.AppendCallback(arg.add(cbName, cbParam));
                        argCount = 2;
                    }
                    break;
            }
            // A zero count means no case matched the command.
            if (argCount == 0)
            {
                LuaDLL.luaL_error(luaState, "不支持动作命令 - " + cmd);
                return 0;
            }
            index += argCount + 1;
        }
        // Post-increment: the first sequence gets 10000000 and the next 10000001.
        uint actionId = sActionID++;
        // Yoyo makes every other loop play backward.
        seq.SetLoops((int)loops, LoopType.Yoyo);
        seq.SetId(actionId);
        LuaDLL.lua_pushnumber(luaState, actionId);
        return 1;
    }

    /// <summary>
    /// The argument has the form "atlas:sprite"; pushes whether that atlas has a sprite with that
    /// name.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int checkAtlas(IntPtr luaState)
    {
        string atlasFullName = LuaDLL.lua_tostring(luaState, 1);
        string[] arr = atlasFullName.Split(':');
        UIAtlas atlas = baselogic.getAtlas(arr[0]);
        bool found = true;
        if (atlas.GetSprite(arr[1]) == null)
        {
            found = false;
        }
        LuaDLL.lua_pushboolean(luaState, found);
        return 1;
    }

    /// <summary>
    /// Switches between three camera setups by key: main, cg and demo; unknown keys change nothing.
    /// The UI camera's event mask is limited to the UI layer in the main and demo setups. In the cg
    /// setup it is set to 0, so UI events stop reaching that camera.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int setCameraEnable(IntPtr luaState)
    {
        string key = LuaDLL.lua_tostring(luaState, 1);
        if (key == "MainCamera")
        {
            baselogic.mCamera.SetActive(true);
            baselogic.mUICamera.GetComponent<Camera>().enabled = true;
            baselogic.mUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << baselogic.UILayer);
            baselogic.mCGCamera.SetActive(false);
            baselogic.mCGUICamera.SetActive(false);
            baselogic.mDemoCamera.SetActive(false);
        }
        else if (key == "cgCamera")
        {
            baselogic.mCGCamera.SetActive(true);
            baselogic.mUICamera.GetComponent<Camera>().enabled = false;
            baselogic.mUICamera.GetComponent<UICamera>().eventReceiverMask = 0;
            baselogic.mCGUICamera.SetActive(true);
            baselogic.mCamera.SetActive(false);
            baselogic.mDemoCamera.SetActive(false);
        }
        else if (key == "demoCamera")
        {
            baselogic.mUICamera.GetComponent<Camera>().enabled = true;
            baselogic.mUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << baselogic.UILayer);
            baselogic.mCGUICamera.SetActive(false);
            baselogic.mCamera.SetActive(false);
            baselogic.mCGCamera.SetActive(false);
            baselogic.mDemoCamera.SetActive(true);
        }
        return 0;
    }

    /// <summary>
    /// Pushes the mouse position in screen pixels, with the origin at the bottom left as Unity
    /// reports it.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int getMousePosition(IntPtr luaState)
    {
        Vector2 pos = Input.mousePosition;
        LuaDLL.lua_pushnumber(luaState, pos.x);
        LuaDLL.lua_pushnumber(luaState, pos.y);
        return 2;
    }

    /// <summary>
    /// GetComponentsInChildren includes the root and only active children, so inactive children
    /// keep their old layer. The actor id is read as unsigned.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int setLayer(IntPtr luaState)
    {
        uint actor = (uint)LuaDLL.lua_tonumber(luaState, 1);
        string layerName = LuaDLL.lua_tostring(luaState, 2);

        GameObject obj = baselogic.getActorObject(actor);
        if (obj == null)
        {
            return 0;
        }
        int nLayer = LayerMask.NameToLayer(layerName);
        obj.layer = nLayer;
        Transform[] child = obj.GetComponentsInChildren<Transform>();
        for (int i = 0; i < child.Length; ++i)
        {
            child[i].gameObject.layer = nLayer;
        }
        return 0;
    }

    /// <summary>
    /// Passes the show-others flag to baselogic.actorShowing.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int actorShowing(IntPtr luaState)
    {
        bool showOther = LuaDLL.lua_toboolean(luaState, 1);
        baselogic.actorShowing(showOther);
        return 0;
    }

    /// <summary>
    /// Any mShowing above 0 counts as showing. A missing or loading actor returns nothing.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int isActorShowing(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        actorbase ab = baselogic.getActor(actor);
        if (ab == null)
        {
            return 0;
        }
        if (ab.mRoot == null)
        {
            return 0;
        }
        bool showing = ab.mShowing > 0;
        LuaDLL.lua_pushboolean(luaState, showing);
        return 1;
    }

    /// <summary>
    /// Plays the hit reaction of a loaded actor through its remoteactor.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int behit(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        actorbase ab = baselogic.getActor(actor);
        if (ab == null)
        {
            return 0;
        }
        if (ab.mRoot == null)
        {
            return 0;
        }
        ab.mRemoteActor.behit();
        return 0;
    }

    /// <summary>
    /// Attaches the woman actor to a slot on the man actor. Her root becomes a child of the object
    /// at "&lt;man id&gt;/&lt;slot&gt;" and takes its position and rotation. When either actor is
    /// still loading, the other's id and the slot are stored on each loading one, and nothing is
    /// attached now.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int hangActor(IntPtr luaState)
    {
        long man = (long)LuaDLL.lua_tonumber(luaState, 1);
        long woman = (long)LuaDLL.lua_tonumber(luaState, 2);
        string nSlot = LuaDLL.lua_tostring(luaState, 3);
        actorbase manActor = baselogic.getActor(man);
        actorbase womanActor = baselogic.getActor(woman);
        if (manActor == null || womanActor == null)
        {
            return 0;
        }
        bool bothLoaded = true;
        if (manActor.mRoot == null)
        {
            manActor.mHoldWomanID = woman;
            manActor.mHoldSlot = nSlot;
            bothLoaded = false;
        }
        if (womanActor.mRoot == null)
        {
            womanActor.mHoldManID = man;
            womanActor.mHoldSlot = nSlot;
            bothLoaded = false;
        }
        if (!bothLoaded)
        {
            return 0;
        }
        // A missing slot object cancels the attach.
        GameObject slot = actorbase.getSlotObject(man + "/" + nSlot);
        if (slot == null)
        {
            return 0;
        }
        womanActor.mRoot.transform.parent = slot.transform;
        womanActor.mRoot.transform.position = slot.transform.position;
        womanActor.mRoot.transform.rotation = slot.transform.rotation;
        return 0;
    }

    /// <summary>
    /// Undoes hangActor. A loading actor has its stored hold ids and slot cleared. A loaded man
    /// plays "stand" and leaves its parent; if the woman is loaded, he also takes her position and
    /// rotation. The woman's transform is not changed.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int unhangActor(IntPtr luaState)
    {
        long man = (long)LuaDLL.lua_tonumber(luaState, 1);
        long woman = (long)LuaDLL.lua_tonumber(luaState, 2);
        actorbase manActor = baselogic.getActor(man);
        actorbase womanActor = baselogic.getActor(woman);
        if (manActor == null || womanActor == null)
        {
            return 0;
        }
        if (manActor.mRoot == null)
        {
            manActor.mHoldManID = 0;
            manActor.mHoldWomanID = 0;
            manActor.mHoldSlot = string.Empty;
        }
        else
        {
            manActor.mRoot.GetComponent<Animator>().Play("stand");
            manActor.mRoot.transform.parent = null;
            if (womanActor.mRoot != null)
            {
                manActor.mRoot.transform.position = womanActor.mRoot.transform.position;
                manActor.mRoot.transform.rotation = womanActor.mRoot.transform.rotation;
            }
        }
        if (womanActor.mRoot == null)
        {
            womanActor.mHoldManID = 0;
            womanActor.mHoldWomanID = 0;
            womanActor.mHoldSlot = string.Empty;
        }
        return 0;
    }

	/// <summary>
	/// Like remoteMove, but each waypoint carries a state string. Groups are x, z, state and speed,
	/// with y as a fifth value only for "fly". "run" or "1" maps to state 0; anything else, "fly"
	/// included, maps to 2. For (id, 1, 2, "run", 5, 3, 4, "fly", 6, 7), the first group is a run
	/// to (1, 0, 2) at speed 5, and the second a fly to (3, 7, 4) at speed 6.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int moveInAnystate(IntPtr luaState)
	{
		long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
		
		GameObject obj = baselogic.getActorObject(actor);
		
		if (obj == null)
		{
			return 0;
		}
		int cnt = LuaDLL.lua_gettop(luaState);
		remoteactor comp = obj.GetComponent<remoteactor>();
		// Groups of different sizes make the step vary, so i advances inside the body; the loop
		// stops once i reaches the top.
		for (int i = 2; i < cnt; )
		{
			float x = (float)LuaDLL.lua_tonumber(luaState, i);
			float z = (float)LuaDLL.lua_tonumber(luaState, i + 1);
			string state = LuaDLL.lua_tostring(luaState, i + 2);
			int stateNo=(state=="run"||state=="1")?0:2;
			float speed = (float)LuaDLL.lua_tonumber(luaState, i + 3);
			if (state.CompareTo("fly") != 0)
			{
				comp.pushPath(x,0, z, stateNo, speed);
				i += 4;
			}
			else
			{
				float y = (float)LuaDLL.lua_tonumber(luaState, i + 4);
				comp.pushPath(x,y,z,stateNo,speed);
				i+=5;
			}
		}
		return 0;

	}

    /// <summary>
    /// Passes the night flag and a point x, y to baselogic.ChangeToNight.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int switchNight(IntPtr luaState)
    {
        bool night = LuaDLL.lua_toboolean(luaState, 1);
        float posX = (float)LuaDLL.lua_tonumber(luaState, 2);
        float posY = (float)LuaDLL.lua_tonumber(luaState, 3);
        baselogic.ChangeToNight(night, posX, posY);
        return 0;
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int setSkybox(IntPtr luaState)
    {
        string path = LuaDLL.lua_tostring(luaState, 1);
        baselogic.SetSkybox(path);
        return 0;
    }

    /// <summary>
    /// Plays a named clip once through NGUITools at the effect volume, or silently when silentMode
    /// is 1. A nil or empty name does nothing.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int playSound(IntPtr luaState)
    {
        string snd = LuaDLL.lua_tostring(luaState, 1);
        if (string.IsNullOrEmpty(snd))
        {
            return 0;
        }
        NGUITools.PlaySound(baselogic.getAudioClip(snd), baselogic.silentMode == 1 ? 0 : baselogic.soundEffectVolume);
        return 0;
    }

    /// <summary>
    /// Plays one actor voice at a time on an AudioSource of the UI camera, which is added on first
    /// use. A nil or empty sound stops it. The same actor cannot restart while the cooldown is
    /// above 0, but another actor cuts in. Each start sets the cooldown to the clip length and
    /// starts baselogic.actorSoundTimer.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int actorSound(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        string snd = LuaDLL.lua_tostring(luaState, 2);

        AudioSource src = baselogic.mUICamera.GetComponent<AudioSource>();
        if (src == null)
        {
            src = baselogic.mUICamera.AddComponent<AudioSource>();
        }
        if (string.IsNullOrEmpty(snd))
        {
            src.Stop();
            return 0;
        }
        if (actor == baselogic.actorSoundLastID && baselogic.actorSoundCoolDown > 0)
        {
            return 0;
        }
        src.Stop();
        src.clip = baselogic.getAudioClip(snd);
        src.volume = baselogic.silentMode == 1 ? 0 : baselogic.soundEffectVolume;
        src.Play();
        baselogic.actorSoundLastID = actor;
        // With a 2.5-second clip, that actor's next calls do nothing until actorSoundCoolDown is
        // no longer above 0.
        baselogic.actorSoundCoolDown = src.clip.length;
        baselogic.mUIRoot.StartCoroutine(baselogic.actorSoundTimer());
        return 0;
    }

    /// <summary>
    /// Stops only the AudioSource on the CG camera; a camera without one is ignored.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int stopSound(IntPtr luaState)
    {
        AudioSource src = baselogic.mCGCamera.GetComponent<AudioSource>();
        if (src == null)
        {
            return 0;
        }
        src.Stop();
        return 0;
    }

    /// <summary>
    /// Applies a show level and names setShowLevelCallBack as the Lua function to call back.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int setShowLevel(IntPtr luaState)
    {
        int value = (int)LuaDLL.lua_tonumber(luaState, 1);
        baselogic.setShowLevel(value, "setShowLevelCallBack");
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int getDefaultShowLevel(IntPtr luaState)
    {
        LuaDLL.lua_pushnumber(luaState, baselogic.defaultShowLevel);
        return 1;
    }

    /// <summary>
    /// Reloads the "showLevel" setting before pushing baselogic.ShowLevel, so Lua gets the stored
    /// value.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int getShowLevel(IntPtr luaState)
    {
        baselogic.loadShowLevelSetting("showLevel");
        LuaDLL.lua_pushnumber(luaState, baselogic.ShowLevel);
        return 1;
    }

    /// <summary>
    /// Saves the value under "actorLevel", updates actorShowLevel and then applies it.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int setActorLevel(IntPtr luaState)
    {
        int value = (int)LuaDLL.lua_tonumber(luaState, 1);
        baselogic.saveShowLevelSetting("actorLevel", value);
        baselogic.actorShowLevel = value;
        baselogic.setActorLevel(value);
        return 0;
    }

    /// <summary>
    /// Reloads the "actorLevel" setting before pushing it.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int getActorLevel(IntPtr luaState)
    {
        baselogic.loadShowLevelSetting("actorLevel");
        LuaDLL.lua_pushnumber(luaState, baselogic.actorShowLevel);
        return 1;
    }

    /// <summary>
    /// Plays a named music clip on the UI root's AudioSource, kept in baselogic.musicList. Asking
    /// for the clip already assigned does not restart it; a nil or empty name stops the music.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int setSceneMusic(IntPtr luaState)
    {
        string snd = LuaDLL.lua_tostring(luaState, 1);

        AudioSource src = null;

        if (baselogic.musicList == null)
        {
            baselogic.musicList = baselogic.mUIRoot.GetComponent<AudioSource>();
        }

        src = baselogic.musicList;

        // Compares by clip name, so a repeated name keeps the music playing from where it is.
        if (snd != null && src.clip != null && src.clip.name.CompareTo(snd) == 0)
        {
            return 0;
        }

        AudioClip clip = null;
        if (!string.IsNullOrEmpty(snd))
        {
            clip = baselogic.getAudioClip(snd);
        }
        src.clip = clip;
        // While voice chat has the music muted, this value is 0; the saved volume comes back
        // through SetVolume when the mute ends.
        src.volume = baselogic.musicVolume;
        if (clip == null)
        {
            src.Stop();
        }
        else
        {
            src.Play();
        }
        return 0;
    }

    /// <summary>
    /// While a mute is active, the new value replaces the saved one so it applies on restore.
    /// Otherwise it applies to the music source at once.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int setMusicVolume(IntPtr luaState)
    {
        float value = (float)LuaDLL.lua_tonumber(luaState, 1);

        if (sMusicVolume != -1)
        {
            sMusicVolume = value;
        }
        else
        {
            baselogic.musicVolume = value;
            baselogic.SetVolume(baselogic.musicList, value);
        }

        return 0;
    }

    /// <summary>
    /// Effect counterpart of setMusicVolume, keyed on sEffectVolume.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int setSoundEffectVolume(IntPtr luaState)
    {
        float value = (float)LuaDLL.lua_tonumber(luaState, 1);
        if (sEffectVolume != -1)
        {
            sEffectVolume = value;
        }
        else
        {
            baselogic.soundEffectVolume = value;
            baselogic.SetVolume(baselogic.soundEffectList, value);
        }

        return 0;
    }

    /// <summary>
    /// Stores a volume setting of the given type through baselogic.soundSetting.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int saveSoundVolumeFile(IntPtr luaState)
    {
        string type = LuaDLL.lua_tostring(luaState, 1);
        float value = (float)LuaDLL.lua_tonumber(luaState, 2);

        baselogic.soundSetting(type, value);

        return 0;
    }

    /// <summary>
    /// Pushes the music volume, effect volume and silent mode as three results. During a voice
    /// mute, the two volumes read as the live 0 values, not the saved ones.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int getSoundVolumeFile(IntPtr luaState)
    {
        LuaDLL.lua_pushnumber(luaState, baselogic.musicVolume);
        LuaDLL.lua_pushnumber(luaState, baselogic.soundEffectVolume);
        LuaDLL.lua_pushnumber(luaState, baselogic.silentMode);
        return 3;
    }

    /// <summary>
    /// Moves an actor object under a UI window and registers it in windowfunction.objCache by the
    /// hash of "/" plus its full UI path. Direct children whose names start with "slot" are
    /// registered the same way; deeper descendants are not. Existing entries with the same key are
    /// replaced. A UISortBehavior on the actor has its min and max flags cleared and is initialized
    /// again.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int bindUI(IntPtr luaState)
    {
        uint actorId = (uint)LuaDLL.lua_tonumber(luaState, 1);
        string path = LuaDLL.lua_tostring(luaState, 2);

        GameObject actorObj = baselogic.getActorObject(actorId);
        if (actorObj == null)
        {
            Debug.Log(actorId + "未找到");
            return 0;
        }
        GameObject parent = windowfunction.getWindowObject(path);
        if (parent == null)
        {
            Debug.Log(path + "未找到!");
            return 0;
        }
        actorObj.transform.parent = parent.transform;
        string fullPath = "/" + baselogic.getUIFullPath(actorObj);
        int fullPathKey = fullPath.GetHashCode();
        if (windowfunction.objCache.ContainsKey(fullPathKey))
        {
            windowfunction.objCache.Remove(fullPathKey);
        }
        windowfunction.objCache.Add(fullPathKey, actorObj);
        for (int j = 0; j < actorObj.transform.childCount; ++j)
        {
            Transform t = actorObj.transform.GetChild(j);
            if (t.name.StartsWith("slot"))
            {
                fullPath = "/" + baselogic.getUIFullPath(t.gameObject);
                fullPathKey = fullPath.GetHashCode();
                if (windowfunction.objCache.ContainsKey(fullPathKey))
                {
                    windowfunction.objCache.Remove(fullPathKey);
                }
                windowfunction.objCache.Add(fullPathKey, t.gameObject);
            }
        }
        UISortBehavior sort = actorObj.GetComponent<UISortBehavior>();
        if (sort != null)
        {
            sort.isMin = false;
            sort.isMax = false;
            sort.Init();
        }
        return 0;
    }

    /// <summary>
    /// The file the read functions consume. None of them opens, seeks or closes it, so each read
    /// continues where the last one stopped, and Lua must call them in the order the data was
    /// written. tmpBuf holds the 4 bytes of each fixed-size value.
    /// </summary>
    public static FileStream dataFile = null;
    static byte[] tmpBuf = new byte[4];

    /// <summary>
    /// A nonzero argument is the byte length; 0 means a 4-byte length prefix is read first. The
    /// bytes are decoded as UTF-8. For example, 05 00 00 00 followed by the bytes of "hello" reads
    /// as "hello" on a little-endian machine.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int readString(IntPtr luaState)
    {
        int len = (int)LuaDLL.lua_tonumber(luaState, 1);
        if (len == 0)
        {
            dataFile.Read(tmpBuf, 0, 4);
            len = System.BitConverter.ToInt32(tmpBuf, 0);
        }
        byte[] buf = new byte[len];
        dataFile.Read(buf, 0, len);
        string str = System.Text.Encoding.UTF8.GetString(buf);
        LuaDLL.lua_pushstring(luaState, str);
        return 1;
    }

    /// <summary>
    /// Reads 4 bytes as an unsigned int in machine byte order.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int readUInt(IntPtr luaState)
    {
        dataFile.Read(tmpBuf, 0, 4);
        uint ret = System.BitConverter.ToUInt32(tmpBuf, 0);
        LuaDLL.lua_pushnumber(luaState, ret);
        return 1;
    }

    /// <summary>
    /// Reads 4 bytes as a single-precision float in machine byte order.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int readFloat(IntPtr luaState)
    {
        dataFile.Read(tmpBuf, 0, 4);
        float ret = System.BitConverter.ToSingle(tmpBuf, 0);
        LuaDLL.lua_pushnumber(luaState, ret);
        return 1;
    }

    /// <summary>
    /// Pushes baselogic.mBlock and the terrain's x and z size as three results.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int getBlockData(IntPtr luaState)
    {
        int x = (int)baselogic.terrain.terrainData.size.x;
        int z = (int)baselogic.terrain.terrainData.size.z;
        LuaDLL.lua_pushstring(luaState, baselogic.mBlock);
        LuaDLL.lua_pushnumber(luaState, x);
        LuaDLL.lua_pushnumber(luaState, z);
        return 3;
    }

    /// <summary>
    /// Pushes 0 with no connection, 1 for a mobile data connection and 2 for a local network
    /// connection.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int getNetState(IntPtr luaState)
    {
        int ret = 0;
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            ret = 1;
        }
        else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            ret = 2;
        }
        LuaDLL.lua_pushnumber(luaState, ret);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int isMobileKeyboardVisible(IntPtr luaState)
    {
        LuaDLL.lua_pushboolean(luaState, iPhoneKeyboard.visible);
        return 1;
    }

    /// <summary>
    /// Whenever volumes are saved, whether by recording or by playback, this cancels any recording
    /// without an onRecordStop event, restores the volumes and ends the recording state. Ending the
    /// recording state starts clips queued during a recording. Playback already running is not
    /// stopped.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int resumeValume(IntPtr luaState)
    {
        if (sEffectVolume != -1)
        {
            YunVaImSDK.instance.RecordStopRequest(data => { });
            baselogic.soundEffectVolume = sEffectVolume;
            baselogic.musicVolume = sMusicVolume;
            sEffectVolume = -1;
            sMusicVolume = -1;
            baselogic.SetVolume(baselogic.soundEffectList,baselogic.soundEffectVolume);
            baselogic.SetVolume(baselogic.musicList,baselogic.musicVolume);
            endRecording();
        }
        return 0;
    }
    
    /// <summary>
    /// Passes ten strings, unchanged, to unityCallSdkSetExtraData on the current Android activity.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int setSDKExtraData(IntPtr luaState)
    {
        string SdkUserId = LuaDLL.lua_tostring(luaState, 1);
        string SdkOrderId = LuaDLL.lua_tostring(luaState, 2);
        string ServerId = LuaDLL.lua_tostring(luaState, 3);
        string Career = LuaDLL.lua_tostring(luaState, 4);
        string Gender = LuaDLL.lua_tostring(luaState, 5);
        string Force = LuaDLL.lua_tostring(luaState, 6);
        string Level = LuaDLL.lua_tostring(luaState, 7);
        string GameServer = LuaDLL.lua_tostring(luaState, 8);
        string Guild = LuaDLL.lua_tostring(luaState, 9);
        string VipLevel = LuaDLL.lua_tostring(luaState, 10);

        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

        jo.Call("unityCallSdkSetExtraData", SdkUserId, SdkOrderId, ServerId, Career, Gender, Force, Level, GameServer, Guild, VipLevel);
        return 0;
    }

    /// <summary>
    /// Mutes sound and music, saving their volumes only when none are saved already, so a recording
    /// started during playback keeps the original values. It then ends voice playback, clearing the
    /// queue, and starts recording to a new file under baselogic.writePath.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int recordStart(IntPtr luaState)
    {

        Debug.Log("start record - ");

        if (sEffectVolume == -1)
        {
            sEffectVolume = baselogic.soundEffectVolume;
            sMusicVolume = baselogic.musicVolume;

            baselogic.soundEffectVolume = 0;
            baselogic.musicVolume = 0;

            baselogic.SetVolume(baselogic.soundEffectList, 0);
            baselogic.SetVolume(baselogic.musicList, 0);
           
        }
        sIsRecording = true;

        //停止回放
        if (mSoundPlayList.Count > 0)
        {
            // Lua is told that the clip at the head of the queue has ended before the queue is
            // dropped.
            baselogic.fireGlobalEvent("onRecordHorn", "end", mSoundPlayList[0].mYyPath);
            mSoundPlayList.Clear();
        }

        // The queue only holds the clips; this request stops the one the SDK is playing.
        YunVaImSDK.instance.RecordStopPlayRequest();
        // DateTime.Now.ToFileTime counts 100-nanosecond intervals, so two recordings get different
        // file names unless they start within the same interval.
        string path = string.Format("{0}/{1}.amr", baselogic.writePath, DateTime.Now.ToFileTime());
        YunVaImSDK.instance.RecordStartRequest(path, string.Empty);
        return 0;
    }

    /// <summary>
    /// Restores the volumes, leaves the recording state so queued clips start, and asks the SDK to
    /// stop. When the SDK reports a file, it is sent for speech recognition. onRecordStop then
    /// fires with the clip url, its length and the text, or with an empty text when recognition
    /// fails.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int recordStop(IntPtr luaState)
    {
       
        string recordPath = string.Empty;
        uint recordTime = 0;
        if (sEffectVolume != -1)
        {
            baselogic.soundEffectVolume = sEffectVolume;
            baselogic.musicVolume = sMusicVolume;
            sEffectVolume = -1;
            sMusicVolume = -1;
           
            baselogic.SetVolume(baselogic.soundEffectList, baselogic.soundEffectVolume);
            baselogic.SetVolume(baselogic.musicList, baselogic.musicVolume);
        }

        // Volumes are restored and reset to -1 first, so queued clips start at normal volume and
        // their finish handler finds nothing to restore.
        endRecording();
        
        YunVaImSDK.instance.RecordStopRequest(data => 
        {
            // With no file path, no onRecordStop event fires.
            if (!string.IsNullOrEmpty(data.strfilepath))
            {
                recordTime = data.time;
                recordPath = data.strfilepath;
                string recordText = string.Empty;
                YunVaImSDK.instance.SpeechStartRequest(recordPath, DateTime.Now.ToFileTime().ToString(), (ImSpeechStopResp speech) =>
                {
                    if (speech.result == 0)
                    {
                        recordText = speech.text;
                        baselogic.fireGlobalEvent("onRecordStop", speech.url, recordTime, recordText);
                    }
                    else {
                        baselogic.fireGlobalEvent("onRecordStop", speech.url, recordTime, string.Empty);
                    }
                }, 0, string.Empty);
            }
        });
        return 0;
    }

    /// <summary>
    /// Arguments: clip url, yy path and an optional third value. Mutes audio, saving the volumes if
    /// none are saved, and appends the clip. A third argument, whatever its value, first ends and
    /// drops the current queue, so the new clip becomes its head.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int recordPlay(IntPtr luaState)
    {

        if (sEffectVolume == -1)
        {
            sEffectVolume = baselogic.soundEffectVolume;
            sMusicVolume = baselogic.musicVolume;

            baselogic.soundEffectVolume = 0;
            baselogic.musicVolume = 0;

            baselogic.SetVolume(baselogic.soundEffectList, 0);
            baselogic.SetVolume(baselogic.musicList, 0);
        }

        string url = LuaDLL.lua_tostring(luaState, 1);
        string yyPath = LuaDLL.lua_tostring(luaState,2);
        if (LuaDLL.lua_gettop(luaState) == 3)
        {
            if (mSoundPlayList.Count > 0)
            {
                baselogic.fireGlobalEvent("onRecordHorn", "end", mSoundPlayList[0].mYyPath);
                mSoundPlayList.Clear();
            }
        }

        mSoundPlayList.Add(mSoundPlayList.Count, new RecordData(url,yyPath));

        // While recording, the clip is only queued; the end of the recording starts the queue.
        if (sIsRecording)
        {
            return 0;
        }

        // A count of 1 means the queue was empty, so nothing is playing and this clip starts now.
        // Otherwise, the finish handler of the current clip will reach it.
        if (mSoundPlayList.Count == 1)
        {
            recordPlaySound();
        }

        
        return 0;
    }

    /// <summary>
    /// Ends the recording state. Clips that came in during the recording were only queued; they
    /// play now.
    /// </summary>
    private static void endRecording()
    {
        // Tested before the flag is cleared. When not recording, recordPlay has already started
        // any queued clip, so nothing starts here.
        if (sIsRecording && mSoundPlayList.Count > 0)
        {
            recordPlaySound();
        }
        sIsRecording = false;
    }

    /// <summary>
    /// Plays the clip under key 0 and tells Lua through onRecordPoint and an onRecordHorn "begin"
    /// event. When the clip finishes, the handler fires "end", removes it, renumbers the rest from
    /// 0 and plays the next. Its callers invoke it only with a non-empty queue.
    /// </summary>
    private static int recordPlaySound() {

        RecordData soundData = mSoundPlayList[0];

        baselogic.fireGlobalEvent("onRecordPoint", soundData.mYyPath);
        baselogic.fireGlobalEvent("onRecordHorn", "begin", soundData.mYyPath);

        YunVaImSDK.instance.RecordStartPlayRequest(string.Empty, soundData.mUrl, DateTime.Now.ToFileTime().ToString(), (ImRecordFinishPlayResp data) =>
        {
            // soundData is the captured clip, so "end" names the finished clip even if the queue
            // changed in the meantime.
            baselogic.fireGlobalEvent("onRecordHorn", "end", soundData.mYyPath);

            if (mSoundPlayList.Count > 0)
            {
                mSoundPlayList.Remove(0);
                if (mSoundPlayList.Count > 0)
                {
                    // For example, keys {1: B, 2: C} left after removing 0 become {0: B, 1: C}, so
                    // key 0 again names the next clip.
                    ArrayList arr = new ArrayList(50);

                    foreach (int i in mSoundPlayList.Keys)
                        arr.Add(mSoundPlayList[i]);

                    mSoundPlayList.Clear();
                    for (int i = 0; i < arr.Count; i++)
                        mSoundPlayList.Add(mSoundPlayList.Count, (RecordData)arr[i]);

                    recordPlaySound();
                }
            }

            // Volumes come back only when the queue is empty and no recording is running. During a
            // recording, the mute is left for the functions that end the recording.
            if (mSoundPlayList.Count == 0 && !sIsRecording)
            {
                if (sEffectVolume != -1)
                {
                    baselogic.soundEffectVolume = sEffectVolume;
                    baselogic.musicVolume = sMusicVolume;
                    sEffectVolume = -1;
                    sMusicVolume = -1;
                    
                    baselogic.SetVolume(baselogic.soundEffectList, baselogic.soundEffectVolume);
                    baselogic.SetVolume(baselogic.musicList, baselogic.musicVolume);
                }
            }
        });
        return 0;
    }

    /// <summary>
    /// Passes the token to baselogic.TDStart. The TD functions below pass their arguments through
    /// unchanged apart from number conversion.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int TDStart(IntPtr luaState)
    {
        string token = LuaDLL.lua_tostring(luaState, 1);
        baselogic.TDStart(token);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int TDEnd(IntPtr luaState)
    {
        baselogic.TDEnd();
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int TDSetAccount(IntPtr luaState)
    {
        string account = LuaDLL.lua_tostring(luaState, 1);
        baselogic.TDSetAccount(account);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int TDAccountName(IntPtr luaState)
    {
        string account = LuaDLL.lua_tostring(luaState, 1);
        baselogic.TDAccountName(account);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int TDLevel(IntPtr luaState)
    {
        uint level = (uint)LuaDLL.lua_tonumber(luaState, 1);
        baselogic.TDLevel(level);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int TDSetGameServer(IntPtr luaState)
    {
        string gameServer = LuaDLL.lua_tostring(luaState, 1);
        baselogic.TDSetGameServer(gameServer);
        return 0;
    }

    /// <summary>
    /// Both amounts are truncated to unsigned integers before being passed on.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int TDChargeRequest(IntPtr luaState)
    {
        string orderid = LuaDLL.lua_tostring(luaState, 1);
        string productid = LuaDLL.lua_tostring(luaState, 2);
        uint currencyamount = (uint)LuaDLL.lua_tonumber(luaState, 3);
        string currencytype = LuaDLL.lua_tostring(luaState, 4);
        uint amount = (uint)LuaDLL.lua_tonumber(luaState, 5);
        baselogic.TDChargeRequest(orderid, productid, currencyamount, currencytype, amount);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int TDChargeSuccess(IntPtr luaState)
    {
        string orderid = LuaDLL.lua_tostring(luaState, 1);
        baselogic.TDChargeSuccess(orderid);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int TDReward(IntPtr luaState)
    {
        uint amount = (uint)LuaDLL.lua_tonumber(luaState, 1);
        string reason = LuaDLL.lua_tostring(luaState, 2);
        baselogic.TDReward(amount, reason);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int TDPurchase(IntPtr luaState)
    {
        string item = LuaDLL.lua_tostring(luaState, 1);
        uint amount = (uint)LuaDLL.lua_tonumber(luaState, 2);
        baselogic.TDPurchase(item, amount);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int TDBegin(IntPtr luaState)
    {
        string taskId = LuaDLL.lua_tostring(luaState, 1);
        baselogic.TDBegin(taskId);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int TDCompleted(IntPtr luaState)
    {
        string taskId = LuaDLL.lua_tostring(luaState, 1);
        baselogic.TDCompleted(taskId);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int TDFailed(IntPtr luaState)
    {
        string taskId = LuaDLL.lua_tostring(luaState, 1);
        string reason = LuaDLL.lua_tostring(luaState, 2);
        baselogic.TDFailed(taskId, reason);
        return 0;
    }

    /// <summary>
    /// true enters power saving on the UI root, and false leaves it.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int enterPowerSaving(IntPtr luaState)
    {
        bool enter = LuaDLL.lua_toboolean(luaState, 1);
        if (enter)
        {
            baselogic.mUIRoot.OnEnterPowerSaving();
        }
        else
        {
            baselogic.mUIRoot.OnLeavePowerSaving();
        }
        return 0;
    }

    /// <summary>
    /// Same on/off pattern for low brightness.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int enterLowBrightness(IntPtr luaState)
    {
        bool enter = LuaDLL.lua_toboolean(luaState, 1);
        if (enter)
        {
            baselogic.mUIRoot.OnEnterLowBrightness();
        }
        else
        {
            baselogic.mUIRoot.OnLeaveLowBrightness();
        }
        return 0;
    }

    /// <summary>
    /// Finds the object named by the id and moves it to the ground x, z taken from arguments 2 and
    /// 3, truncated to integers. Its height is set to the terrain height there. For example, (7,
    /// 10.6, 20.2) puts object "7" at x 10, z 20.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int setHeroPosition(IntPtr luaState)
    {
        int id = (int)LuaDLL.lua_tonumber(luaState, 1);
        GameObject hero = GameObject.Find(id + string.Empty);
        if (hero == null)
        {
            MonoBehaviour.print("setHeroPosition entity" + id + "没有找到");
            return 0;
        }
        int x = (int)LuaDLL.lua_tonumber(luaState, 2);
        int y = (int)LuaDLL.lua_tonumber(luaState, 3);
        baselogic.tempVec.Set(x, hero.transform.position.y, y);
        float yOff = baselogic.terrain.SampleHeight(baselogic.tempVec) + baselogic.terrain.GetPosition().y;
        baselogic.tempVec.Set(x, yOff, y);
        hero.transform.position = baselogic.tempVec;
        return 0;
    }

    /// <summary>
    /// pad.state is set first, so it changes even when the pad window or its collider is missing;
    /// the collider is then enabled or disabled to match.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int setPadState(IntPtr luaState)
    {
        bool enabled = LuaDLL.lua_toboolean(luaState, 1);
        pad.state = enabled;
        GameObject obj = windowfunction.getWindowObject("sceneframe/sceneframe/pad");
        if (obj == null)
        {
            return 0;
        }
        Collider co = obj.GetComponent<Collider>();
        if (co == null)
        {
            return 0;
        }
        co.enabled = enabled;
        return 0;
    }

    /// <summary>
    /// Joins nine fields with ':' into one string for the Android activity's setNotification. A ':'
    /// inside the title, message or icon produces extra fields in the joined text.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int registerLocalNotification(IntPtr luaState)
    {
        int id = (int)LuaDLL.lua_tonumber(luaState, 1);
        int width = (int)LuaDLL.lua_tonumber(luaState, 2);
        string title = LuaDLL.lua_tostring(luaState, 3);
        string message = LuaDLL.lua_tostring(luaState, 4);
        string icon = LuaDLL.lua_tostring(luaState, 5);
        int year = (int)LuaDLL.lua_tonumber(luaState, 6);
        int month = (int)LuaDLL.lua_tonumber(luaState, 7);
        int day = (int)LuaDLL.lua_tonumber(luaState, 8);
        int hour = (int)LuaDLL.lua_tonumber(luaState, 9);

        string notification = id.ToString() + ":" + width.ToString() + ":" + title + ":" + message + ":" + icon + ":" + year.ToString() + ":" + month.ToString() + ":" + day.ToString() + ":" + hour.ToString();

        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

        jo.Call("setNotification", notification);

        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int setRYUserFristInGame(IntPtr luaState)
    {
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int setRYUserEnterGame(IntPtr luaState)
    {
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int setRYbeginPayment(IntPtr luaState)
    {
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int setRYsuccessPayment(IntPtr luaState)
    {
        return 0;
    }

    /// <summary>
    /// Returns true as soon as the actor is registered, even before its object loads.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int isEntityExist(IntPtr luaState)
    {
        long actor = (long)LuaDLL.lua_tonumber(luaState, 1);
        actorbase ab = baselogic.getActor(actor);

        bool exists = ab != null;

        LuaDLL.lua_pushboolean(luaState, exists);
        return 1;
    }
    /// <summary>
    /// Calls Exit on the UI root.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    private static int exit(IntPtr L)
    {
        baselogic.mUIRoot.Exit();
        return 0;
    }

    /// <summary>
    /// Opens the SDK user center through unityCallSdkUserCenter on the current Android activity.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    private static int userCenter(IntPtr luaState)
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("unityCallSdkUserCenter");
        return 0;
    }
    
    /// <summary>
    /// 判断用户首次打开应用 
    /// </summary>
    /// <param name="luaState"></param>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    private static int isFirstBoot(IntPtr luaState)
    {
        // A marker file in persistent storage records the first launch. The first call creates it
        // and returns true; later calls find it and return false until the file is removed.
        string filePath = Application.persistentDataPath + "/FB.txt";
        bool first = !File.Exists(filePath);
        if (first) {
            // Close releases the handle returned by File.Create, leaving an empty file.
            File.Create(filePath).Close();
        }

        LuaDLL.lua_pushboolean(luaState, first);
        return 1;
    }

    /// <summary>
    /// Pushes ResUpdate.IosFlag as a string.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    private static int getIosFlag(IntPtr luaState)
    {
        LuaDLL.lua_pushstring(luaState,ResUpdate.IosFlag);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    private static int paymentRecheck(IntPtr luaState)
    {
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    private static int paymentFinish(IntPtr luaState)
    {
        return 0;
    }

    /// <summary>
    /// Builds the Lua System library from the callbacks above and registers it on
    /// luahelper.luaModule.L. A callback missing from this list is not reachable from Lua through
    /// the library.
    /// </summary>
    public static void registerFunc()
    {
        List<LuaMethod> methods = new List<LuaMethod>();

        methods.Add(new LuaMethod("isMobileKeyboardVisible", isMobileKeyboardVisible));
        methods.Add(new LuaMethod("readString", readString));
        methods.Add(new LuaMethod("readUInt", readUInt));
        methods.Add(new LuaMethod("readFloat", readFloat));
        methods.Add(new LuaMethod("getBlockData", getBlockData));
        methods.Add(new LuaMethod("trace", trace));
        methods.Add(new LuaMethod("traceEx", traceEx));
        methods.Add(new LuaMethod("include", include));
        methods.Add(new LuaMethod("setGlobalEvent", setGlobalEvent));
        methods.Add(new LuaMethod("openUrl", openUrl));
        methods.Add(new LuaMethod("openIosPayment", openIosPayment));
        methods.Add(new LuaMethod("openSDKPay", openSDKPay));
        methods.Add(new LuaMethod("getLocalResVersion", getLocalResVersion));
        methods.Add(new LuaMethod("switchAccount", switchAccount));
        methods.Add(new LuaMethod("callLogin", callLogin));
        methods.Add(new LuaMethod("getPlatformName", getPlatformName));
        methods.Add(new LuaMethod("quitGame", quitGame));
        methods.Add(new LuaMethod("clearScene", clearScene));
        methods.Add(new LuaMethod("createScene", createScene));
        methods.Add(new LuaMethod("createActorAsync", createActorAsync));
        methods.Add(new LuaMethod("createDropAsync", createDropAsync));
        methods.Add(new LuaMethod("setEntityShader", setEntityShader));
        methods.Add(new LuaMethod("setPreviewShader", setPreviewShader));
        methods.Add(new LuaMethod("destroyActor", destroyActor));
        methods.Add(new LuaMethod("createActorBuffEffect", createActorBuffEffect));
        methods.Add(new LuaMethod("destroyBuffEffect", destroyBuffEffect));
        methods.Add(new LuaMethod("createActorEffect", createActorEffect));
        methods.Add(new LuaMethod("createSceneEffect", createSceneEffect));
        methods.Add(new LuaMethod("createUIEffect", createUIEffect));
        methods.Add(new LuaMethod("destroyObject", destroyObject));
        methods.Add(new LuaMethod("createSceneEffectEx", createSceneEffectEx));
        methods.Add(new LuaMethod("battleTextEffect", battleTextEffect));
        methods.Add(new LuaMethod("getLoadPercent", getLoadPercent));
        methods.Add(new LuaMethod("localSkillAction", localSkillAction));
        methods.Add(new LuaMethod("remoteSkillAction", remoteSkillAction));
        methods.Add(new LuaMethod("getRemoteMoveState", getRemoteMoveState));
        methods.Add(new LuaMethod("remoteMove", remoteMove));
        methods.Add(new LuaMethod("changeWallState", changeWallState));
        methods.Add(new LuaMethod("createPrecious", createPrecious));
        methods.Add(new LuaMethod("destroyPrecious", destroyPrecious));
        methods.Add(new LuaMethod("createPreciousEffect", createPreciousEffect));
        methods.Add(new LuaMethod("demoCameraShake", demoCameraShake));
        methods.Add(new LuaMethod("mainCameraShake", mainCameraShake));
        methods.Add(new LuaMethod("demoSkillAction", demoSkillAction));
        methods.Add(new LuaMethod("demoFadeAction", demoFadeAction));
        methods.Add(new LuaMethod("demoSetPosition", demoSetPosition));
        methods.Add(new LuaMethod("remoteSetPosition", remoteSetPosition));
        methods.Add(new LuaMethod("setEntityScale", setEntityScale));
        methods.Add(new LuaMethod("setActorActive", setActorActive));
        methods.Add(new LuaMethod("isEntityExist", isEntityExist));
        methods.Add(new LuaMethod("getActorPosition", getActorPosition));
        methods.Add(new LuaMethod("getActorDirection", getActorDirection));
        methods.Add(new LuaMethod("setActorDirection", setActorDirection));
        methods.Add(new LuaMethod("setActorEulerAngles", setActorEulerAngles));
		methods.Add(new LuaMethod("setActorEulerXAngles", setActorEulerXAngles));
		methods.Add(new LuaMethod("setActorEulerZAngles", setActorEulerZAngles));
        methods.Add(new LuaMethod("equip", equip));
        methods.Add(new LuaMethod("unEquip", unEquip));
        methods.Add(new LuaMethod("equipWeapon", equipWeapon));
        methods.Add(new LuaMethod("equipWing", equipWing));
        methods.Add(new LuaMethod("previewActorEquipWeapon", previewActorEquipWeapon));
        methods.Add(new LuaMethod("previewActorEquip", previewActorEquip));
        methods.Add(new LuaMethod("previewActorEquipWing", previewActorEquipWing));
        methods.Add(new LuaMethod("previewActorUnEquip", previewActorUnEquip));
        methods.Add(new LuaMethod("death", death));
        methods.Add(new LuaMethod("relive", relive));
        methods.Add(new LuaMethod("dropAni", dropAni));
		methods.Add(new LuaMethod("pickAni", pickAni));
        methods.Add(new LuaMethod("behit", behit));
        methods.Add(new LuaMethod("isActorShowing", isActorShowing));
        methods.Add(new LuaMethod("actorShowing",actorShowing));
        methods.Add(new LuaMethod("moveTarget", moveTarget));
        methods.Add(new LuaMethod("getPathList", getPathList));
        methods.Add(new LuaMethod("stop", stop));
        methods.Add(new LuaMethod("preview", preview));
        methods.Add(new LuaMethod("unPreview", unPreview));
        methods.Add(new LuaMethod("getSceneSize", getSceneSize));
        methods.Add(new LuaMethod("freezing", freezing));
        methods.Add(new LuaMethod("unFreezing", unFreezing));
        methods.Add(new LuaMethod("hangName", hangName));
        methods.Add(new LuaMethod("hangTitle", hangTitle));
        methods.Add(new LuaMethod("unHangTitle", unHangTitle));
        methods.Add(new LuaMethod("hangHPBar", hangHPBar));
        methods.Add(new LuaMethod("IncHPHangHPBar", IncHPHangHPBar));//实时刷新血量显示
        methods.Add(new LuaMethod("setAnimator", setAnimator));
        methods.Add(new LuaMethod("runAnimation", runAnimation));
        methods.Add(new LuaMethod("clearAnimator", clearAnimator));
        methods.Add(new LuaMethod("setSpeed", setSpeed));
        methods.Add(new LuaMethod("enterBattle", enterBattle));
        methods.Add(new LuaMethod("leaveBattle", leaveBattle));
        methods.Add(new LuaMethod("enterCollect", enterCollect));
        methods.Add(new LuaMethod("leaveCollect", leaveCollect));
        methods.Add(new LuaMethod("enterKneel", enterKneel));
        methods.Add(new LuaMethod("enterHold", enterHold));
        methods.Add(new LuaMethod("leaveHold", leaveHold));
        methods.Add(new LuaMethod("lookAt", lookAt));
        methods.Add(new LuaMethod("selectEntity", selectEntity));
        methods.Add(new LuaMethod("unSelectEntity", unSelectEntity));
        methods.Add(new LuaMethod("talk", talk));
        methods.Add(new LuaMethod("isMoveState", isMoveState));
        methods.Add(new LuaMethod("checkAtlas", checkAtlas));
        methods.Add(new LuaMethod("disconnect", disconnect));
        methods.Add(new LuaMethod("send", send));
        methods.Add(new LuaMethod("send2Center", send2Center));
        methods.Add(new LuaMethod("login", login));
        methods.Add(new LuaMethod("reLogin", reLogin));
        methods.Add(new LuaMethod("createRole", createRole));
        methods.Add(new LuaMethod("enterGame", enterGame));
        methods.Add(new LuaMethod("reEnterGame", reEnterGame));
        methods.Add(new LuaMethod("returnRole", returnRole));
        methods.Add(new LuaMethod("returnLogin", returnLogin));
        methods.Add(new LuaMethod("enterConfirm", enterConfirm));
        methods.Add(new LuaMethod("redirectConfirm", redirectConfirm));
        methods.Add(new LuaMethod("moveLogic", moveLogic));
        methods.Add(new LuaMethod("moveSync", moveSync));
        methods.Add(new LuaMethod("getCurTick", getCurTick));
        methods.Add(new LuaMethod("runAction", runAction));
        methods.Add(new LuaMethod("getSelectRole", getSelectRole));
        methods.Add(new LuaMethod("setCameraEnable", setCameraEnable));
        methods.Add(new LuaMethod("getMousePosition", getMousePosition));
        methods.Add(new LuaMethod("setLayer", setLayer));
        methods.Add(new LuaMethod("hangUnionTitle", hangUnionTitle));
        methods.Add(new LuaMethod("unhangUnionTitle", unhangUnionTitle));
        methods.Add(new LuaMethod("unhangCrossRank", unhangCrossRank));
        methods.Add(new LuaMethod("hangActor", hangActor));
        methods.Add(new LuaMethod("unhangActor", unhangActor));
        methods.Add(new LuaMethod("moveInAnystate", moveInAnystate));
        methods.Add(new LuaMethod("switchNight", switchNight));
        methods.Add(new LuaMethod("setSkybox", setSkybox));
        methods.Add(new LuaMethod("playSound", playSound));
        methods.Add(new LuaMethod("actorSound", actorSound));
        methods.Add(new LuaMethod("stopSound", stopSound));
        methods.Add(new LuaMethod("bindUI", bindUI));
        methods.Add(new LuaMethod("setShowLevel", setShowLevel));
        methods.Add(new LuaMethod("setActorLevel", setActorLevel));
        methods.Add(new LuaMethod("getShowLevel", getShowLevel));
        methods.Add(new LuaMethod("getDefaultShowLevel", getDefaultShowLevel));
        methods.Add(new LuaMethod("getActorLevel", getActorLevel));
        methods.Add(new LuaMethod("setMusicVolume", setMusicVolume));
        methods.Add(new LuaMethod("setSceneMusic", setSceneMusic));
        methods.Add(new LuaMethod("setSoundEffectVolume", setSoundEffectVolume));
        methods.Add(new LuaMethod("saveSoundVolumeFile", saveSoundVolumeFile));
        methods.Add(new LuaMethod("getSoundVolumeFile", getSoundVolumeFile));
        methods.Add(new LuaMethod("unPreloadActor", unPreloadActor));
        methods.Add(new LuaMethod("preloadEffect", preloadEffect));
        methods.Add(new LuaMethod("demoEquipWing", demoEquipWing));
        methods.Add(new LuaMethod("getNetState", getNetState));
        methods.Add(new LuaMethod("enterPowerSaving", enterPowerSaving));
        methods.Add(new LuaMethod("enterLowBrightness", enterLowBrightness));
        methods.Add(new LuaMethod("resumeValume", resumeValume));
        methods.Add(new LuaMethod("recordStart", recordStart));
        methods.Add(new LuaMethod("recordStop", recordStop));
        methods.Add(new LuaMethod("recordPlay", recordPlay));
        methods.Add(new LuaMethod("TDStart", TDStart));
        methods.Add(new LuaMethod("TDEnd", TDEnd));
        methods.Add(new LuaMethod("TDSetAccount", TDSetAccount));
        methods.Add(new LuaMethod("TDAccountName", TDAccountName));
        methods.Add(new LuaMethod("TDLevel", TDLevel));
        methods.Add(new LuaMethod("TDSetGameServer", TDSetGameServer));
        methods.Add(new LuaMethod("TDChargeRequest", TDChargeRequest));
        methods.Add(new LuaMethod("TDChargeSuccess", TDChargeSuccess));
        methods.Add(new LuaMethod("TDReward", TDReward));
        methods.Add(new LuaMethod("TDPurchase", TDPurchase));
        methods.Add(new LuaMethod("TDBegin", TDBegin));
        methods.Add(new LuaMethod("TDCompleted", TDCompleted));
        methods.Add(new LuaMethod("TDFailed", TDFailed));
        methods.Add(new LuaMethod("setHeroPosition", setHeroPosition));
        methods.Add(new LuaMethod("setPadState", setPadState));
        methods.Add(new LuaMethod("setRYUserFristInGame", setRYUserFristInGame));
        methods.Add(new LuaMethod("setRYUserEnterGame", setRYUserEnterGame));
        methods.Add(new LuaMethod("setRYbeginPayment", setRYbeginPayment));
        methods.Add(new LuaMethod("setRYsuccessPayment", setRYsuccessPayment));
        methods.Add(new LuaMethod("setSDKExtraData", setSDKExtraData));
        methods.Add(new LuaMethod("registerLocalNotification", registerLocalNotification));


        methods.Add(new LuaMethod("exit", exit));
        methods.Add(new LuaMethod("userCenter", userCenter));
        methods.Add(new LuaMethod("isFirstBoot", isFirstBoot));

        methods.Add(new LuaMethod("getIosFlag", getIosFlag));
        methods.Add(new LuaMethod("paymentRecheck", paymentRecheck));
        methods.Add(new LuaMethod("paymentFinish", paymentFinish));

        // The Lua state in luahelper.luaModule.L has to exist before this runs, since the library
        // is registered on it.
        LuaScriptMgr.RegisterLib(luahelper.luaModule.L, "System", methods.ToArray());
    }
}
