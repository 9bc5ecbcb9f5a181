// Part of the stand-in for the Unity engine: Behaviour, MonoBehaviour, coroutines and yield instructions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool enabledField = true;
        /// <summary>
        /// enabled is internal in this stub, so other code cannot switch a script on or off through
        /// it, unlike Unity, where Behaviour.enabled and isActiveAndEnabled are public.
        /// </summary>
        internal bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (this is MonoBehaviour mb && go is not null && !go.isPrefab) Engine.Sync(mb);
            }
        }
        internal bool isActiveAndEnabled => enabledField && go is not null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, isOn;
        internal readonly List<Coroutine> running = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (go is null || !go.activeInHierarchy || go.isPrefab)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            if (routine is null) { Debug.LogError("Coroutine couldn't be started: the routine is null."); return null; }
            var c = new Coroutine { owner = this };
            c.stack.Push(routine);
            running.Add(c);
            Engine.coroutines.Add(c);
            Engine.Advance(c);
            return c;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            var m = Engine.FindMethod(GetType(), methodName);
            if (m is null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError($"Coroutine '{methodName}' couldn't be started!");
                return null;
            }
            if (go is null || !go.activeInHierarchy) return StartCoroutine((IEnumerator)null);
            IEnumerator routine;
            try { routine = (IEnumerator)m.Invoke(this, null); }
            catch (System.Exception e) { Engine.LogException(e); return null; }
            return StartCoroutine(routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine is null) return;
            routine.done = true;
            routine.owner?.running.RemoveRef(routine);
        }

        internal void StopAllCoroutines()
        {
            foreach (var c in running) c.done = true;
            running.Clear();
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, EndOfFrame, Routine, Operation }
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal Wait wait;
        internal int frame;      // Frame: resume at this frame; EndOfFrame: at the end of this frame
        internal float until;    // Seconds: resume when Time.time reaches it
        internal object waitFor; // Routine (a Coroutine) or Operation (an AsyncOperation)
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>
    /// isDone is internal here and there is no progress or completed event, unlike Unity's
    /// AsyncOperation, which exposes all three publicly.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal volatile bool done;
        internal bool isDone => done;
    }
}
