// Stands in for the persistent click listeners that a row template's prefab asset carries (Unity keeps them on each clone).
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace LegionPlayer
{
    /// <summary>
    /// Stands in for a persistent listener of a row template (a Button's click, or a Toggle turned
    /// on): calls Target's Method with Argument (or its GameObject) when the method takes one.
    /// Instantiate copies it with its references pointing into the copy, so each row calls its own.
    /// </summary>
    public class RowCall : MonoBehaviour
    {
        public Component Target;
        public string Method;
        public Component Argument;

        private void Awake()
        {
            Button button = GetComponent<Button>();
            if (button != null)
                button.onClick.AddListener(Call);
            Toggle toggle = GetComponent<Toggle>();
            if (toggle != null)
            {
                toggle.onValueChanged.AddListener(on => { if (on) Call(); });
                // A persistent listener hears the toggle even while its row sleeps: a row turned on
                // before it woke has its call now.
                if (toggle.isOn)
                    Call();
            }
        }

        public void Call()
        {
            MethodInfo method = Target.GetType().GetMethod(Method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            ParameterInfo[] parameters = method.GetParameters();
            object argument = parameters.Length == 1 && parameters[0].ParameterType == typeof(GameObject) ? (object)Argument.gameObject : Argument;
            method.Invoke(Target, parameters.Length == 0 ? null : new[] { argument });
        }
    }
}
