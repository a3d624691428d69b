/*
 * A field attribute naming a method plus a button width, for an Inspector drawer to read.
 */
using UnityEngine;
using System;

[System.AttributeUsage(System.AttributeTargets.Field)]
public class InspectorButtonAttribute : PropertyAttribute
{
    public static float kDefaultButtonWidth = 80f;
    public readonly string MethodName;

    /// <summary>
    /// The static default is copied at construction, so changing it later affects only attributes
    /// created afterward.
    /// </summary>
    private float _buttonWidth = kDefaultButtonWidth;

    public float ButtonWidth
    {
        get { return _buttonWidth; }
        set { _buttonWidth = value; }
    }

    public InspectorButtonAttribute(string MethodName)
    {
        this.MethodName = MethodName;
    }
}
