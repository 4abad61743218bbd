// Does Unity's part for a Button's On Click () entry set in the inspector: a call of a public method by name
// on a target, with an optional int argument. It is kept in serialized fields beside the button, so that
// Instantiate copies it with the button and points it at the copy's own target, as Unity's persistent calls do.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    internal sealed class PersistentCall : MonoBehaviour
    {
#pragma warning disable CS0649 // set as the inspector sets them (Builder.OnClick)
        [SerializeField] Object target;
        [SerializeField] string method;
        [SerializeField] int argument;
        [SerializeField] bool hasArgument;
#pragma warning restore CS0649

        void Awake()
        {
            var call = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public, null,
                hasArgument ? new[] { typeof(int) } : Type.EmptyTypes, null)
                ?? throw new MissingMethodException(target.GetType().Name, method);
            GetComponent<Button>().onClick.AddListener(() =>
            {
                try { call.Invoke(target, hasArgument ? new object[] { argument } : null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            });
        }
    }
}
