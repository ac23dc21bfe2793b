// Stand-in for Unity's player loop (not the real engine): fixed steps with physics and FixedUpdate,
// Start/Update/LateUpdate/OnGUI, Invoke timers, coroutines, end-of-frame destroys and level loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class Engine
    {
        internal class Invocation { internal MonoBehaviour owner; internal string method; internal float at; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> assets = new List<Object>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Object> timedDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static int levelToLoad = -1;
        static float fixedTime;
        static int step;
        static GameObject mouseOver, mouseDown;

        internal static void Report(Exception e)
        {
            EngineHost.exceptions.Add(e);
            Debug.Log("Exception: " + e);
        }

        static IEnumerable<MonoBehaviour> Scripts()
        {
            foreach (GameObject go in objects.ToArray())
                if (go.active)
                    foreach (Component c in go.components.ToArray())
                    {
                        MonoBehaviour mb = c as MonoBehaviour;
                        if (mb && mb.enabled && go.active) yield return mb;
                    }
        }

        // As Unity, a script's Start comes before its first FixedUpdate, Update or LateUpdate.
        static void Start(MonoBehaviour mb)
        {
            if (mb.started) return;
            mb.started = true;
            mb.Call("Start");
        }

        static void Send(string message)
        {
            foreach (MonoBehaviour mb in Scripts())
            {
                Start(mb);
                mb.Call(message);
            }
        }

        // The mouse messages, before Update: the topmost GUI element under the mouse, else the collider
        // the main camera's ray hits. The left mouse button is the Fire1 button.
        static void MouseEvents()
        {
            GameObject hit = MouseTarget();
            if (hit != mouseOver)
            {
                if (mouseOver) mouseOver.Message("OnMouseExit");
                if (hit) hit.Message("OnMouseEnter");
                mouseOver = hit;
            }
            if (hit) hit.Message("OnMouseOver");
            if (mouseDown && Input.GetButton("Fire1")) mouseDown.Message("OnMouseDrag");
            else if (mouseDown)
            {
                mouseDown.Message("OnMouseUp");
                mouseDown = null;
            }
            if (hit && Input.GetButtonDown("Fire1"))
            {
                mouseDown = hit;
                hit.Message("OnMouseDown");
            }
        }

        static GameObject MouseTarget()
        {
            Vector3 mouse = Input.mousePosition;
            GUIElement top = null;
            foreach (GUIElement t in Object.FindObjectsOfType(typeof(GUIElement)))
                if (t.enabled && t.Contains(mouse) && (!top || t.transform.position.z > top.transform.position.z)) top = t;
            if (top) return top.gameObject;
            Camera camera = Camera.main;
            RaycastHit hit;
            if (camera && Physics.Raycast(camera.ScreenPointToRay(mouse), out hit, camera.farClipPlane, ~(1 << 2))) return hit.collider.gameObject;
            return null;
        }

        internal static void Frame(float realDelta)
        {
            Time.frameCount++;
            Time.realtimeSinceStartup += realDelta;
            Time.unscaledDelta = Time.captureFramerate > 0 ? 1f / Time.captureFramerate : realDelta;
            float delta = Time.unscaledDelta * Time.timeScale;
            Time.smoothDeltaTime = Time.frameCount == 1 ? delta : Mathf.Lerp(Time.smoothDeltaTime, delta, 0.2f);
            Input.BeginFrame();

            float frameTime = Time.time + delta;
            // The catch-up fixed steps here have no upper limit. Unity caps a frame's game time at
            // Time.maximumDeltaTime, a third of a second by default, so it runs fewer steps after
            // a long frame.
            while (Time.fixedDeltaTime > 0 && fixedTime + Time.fixedDeltaTime <= frameTime)
            {
                fixedTime += Time.fixedDeltaTime;
                step++;
                Time.time = fixedTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Send("FixedUpdate");
                // As Unity: the physics step and its messages come after FixedUpdate, and no script
                // gets a physics message before its Start.
                foreach (MonoBehaviour mb in Scripts()) Start(mb);
                Physics.Step();
                Resume(co => co.waitFor is WaitForFixedUpdate);
            }
            Time.time = frameTime;
            Time.deltaTime = delta;
            step++;

            MouseEvents();
            foreach (MonoBehaviour mb in Scripts()) Start(mb);
            Send("Update");
            foreach (Invocation i in invokes.Where(i => i.at <= Time.time).ToArray())
            {
                invokes.Remove(i);
                if (i.owner) i.owner.Call(i.method);
            }
            Resume(co => !(co.waitFor is WaitForFixedUpdate));
            Send("LateUpdate");
            GUI.BeginFrame();
            Send("OnGUI");
            EndOfFrame();
        }

        static void Resume(Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.done && co.lastStep != step && which(co) && Ready(co)) Step(co);
            coroutines.RemoveAll(co => co.done);
        }

        static bool Ready(Coroutine co)
        {
            object w = co.waitFor;
            if (w is WaitForSeconds) return Time.time >= co.resumeAt;
            if (w is Coroutine) return ((Coroutine)w).done;
            if (w is WWW) return ((WWW)w).WaitUntilDone();
            return true;
        }

        // Runs a coroutine to its next yield and records what it waits for.
        internal static void Step(Coroutine co)
        {
            co.lastStep = step;
            while (!co.done)
            {
                if (!co.owner || !co.owner.gameObject.active) { co.done = true; return; }
                IEnumerator routine = co.routines.Peek();
                bool more;
                try { more = routine.MoveNext(); }
                catch (Exception e) { Report(e); co.done = true; return; }
                if (!more)
                {
                    co.routines.Pop();
                    if (co.routines.Count == 0) co.done = true;
                    continue;
                }
                object w = routine.Current;
                if (w is IEnumerator) { co.routines.Push((IEnumerator)w); continue; }
                co.waitFor = w;
                if (w is WaitForSeconds) co.resumeAt = Time.time + ((WaitForSeconds)w).seconds;
                return;
            }
        }

        static void EndOfFrame()
        {
            foreach (Object o in timedDestroy.Where(o => o.destroyAt <= Time.time).ToArray())
            {
                timedDestroy.Remove(o);
                pendingDestroy.Add(o);
            }
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in batch) if (!ReferenceEquals(o, null)) o.DestroyNow();
            }
            coroutines.RemoveAll(co => co.done || !co.owner);
            if (levelToLoad >= 0) LoadLevel();
        }

        static void LoadLevel()
        {
            int level = levelToLoad;
            levelToLoad = -1;
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parentTransform == null && !go.keep) go.DestroyNow();
            EngineHost.levelsLoaded.Add(level);
            if (EngineHost.levels.TryGetValue(level, out Action build)) build();
            foreach (MonoBehaviour mb in Scripts()) mb.Call("OnLevelWasLoaded", level);
        }

        internal static void Reset()
        {
            // Unloaded as a level is, so scripts see OnDestroy.
            foreach (GameObject go in objects.ToArray()) if (!go.destroyed && go.transform.parentTransform == null) go.DestroyNow();
            objects.Clear();
            assets.Clear();
            mouseOver = mouseDown = null;
            pendingDestroy.Clear();
            timedDestroy.Clear();
            coroutines.Clear();
            invokes.Clear();
            levelToLoad = -1;
            fixedTime = 0;
        }
    }
}
