/*
 * Attribute for enums or enum fields that carries a display label and an optional int order. The
 * order stays an empty array when only a label is given.
 */
using UnityEngine;

[System.AttributeUsage(System.AttributeTargets.Enum | System.AttributeTargets.Field)]
public class EnumLabelToolAttribute : PropertyAttribute
{
    public string label;
    public int[] order = new int[]{};

    public EnumLabelToolAttribute(string label)
    {
        this.label = label;
    }

    public EnumLabelToolAttribute(string label, params int[] order)
    {
        this.label = label;
        this.order = order;
    }
}
