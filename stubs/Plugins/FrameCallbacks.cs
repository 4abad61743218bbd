// Shared by the plugin stand-ins, not a stand-in itself: the answers that the plugins' native or
// network sides give later, delivered here on the frame loop (in Update of a hidden object, as the
// plugins' own handler objects do), never inside the call that caused them.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class FrameCallbacks : MonoBehaviour
{
    private static readonly Dictionary<string, FrameCallbacks> Queues = new Dictionary<string, FrameCallbacks>();

    private readonly Queue<Action> _queue = new Queue<Action>();

    /// <summary>The queue of that name, made on first use and again once the engine is reset.</summary>
    internal static FrameCallbacks Of(string name)
    {
        if (!Queues.TryGetValue(name, out var queue) || queue == null)
        {
            var handler = new GameObject(name);
            DontDestroyOnLoad(handler);
            Queues[name] = queue = handler.AddComponent<FrameCallbacks>();
        }
        return queue;
    }

    internal void Post(Action callback) => _queue.Enqueue(callback);

    internal void Clear() => _queue.Clear();

    private void Update()
    {
        while (_queue.Count > 0) _queue.Dequeue()();
    }
}
