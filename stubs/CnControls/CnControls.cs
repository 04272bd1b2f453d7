// Stand-in for CnControls, the on-screen joystick package: a SimpleJoystick registers its
// Horizontal and Vertical axes while enabled, and CnInputManager.GetAxisRaw sums the registered
// axes of a name. The host's `stick X Y` sets the values.
using System.Collections.Generic;
using UnityEngine;

namespace CnControls
{
    public class VirtualAxis
    {
        public string Name { get; private set; }
        public float Value { get; set; }
        public VirtualAxis(string name) { Name = name; }
    }

    public static class CnInputManager
    {
        internal static readonly List<VirtualAxis> axes = new List<VirtualAxis>();

        public static float GetAxisRaw(string axisName)
        {
            float sum = 0f;
            foreach (VirtualAxis a in axes) if (a.Name == axisName) sum += a.Value;
            return sum;
        }
    }

    public class SimpleJoystick : MonoBehaviour
    {
        public string HorizontalAxisName = "Horizontal";
        public string VerticalAxisName = "Vertical";
        public VirtualAxis HorizintalAxis;
        public VirtualAxis VerticalAxis;

        void Awake()
        {
            HorizintalAxis = new VirtualAxis(HorizontalAxisName);
            VerticalAxis = new VirtualAxis(VerticalAxisName);
        }

        void OnEnable() { CnInputManager.axes.Add(HorizintalAxis); CnInputManager.axes.Add(VerticalAxis); }

        void OnDisable() { CnInputManager.axes.Remove(HorizintalAxis); CnInputManager.axes.Remove(VerticalAxis); }

        /// <summary>Puts the stick back at its base: the axes read zero.</summary>
        public void resetBase()
        {
            HorizintalAxis.Value = 0;
            VerticalAxis.Value = 0;
        }
    }
}
