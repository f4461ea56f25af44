// Stand-in for Sirenix.OdinInspector (Odin Inspector's attributes): inspector-only markers, no behaviour. Written from the game's calls.
using System;

namespace Sirenix.OdinInspector
{
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class HideLabelAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class HorizontalGroupAttribute : Attribute
	{
		public string GroupID;
		public float Width;
		public float LabelWidth;
		public float PaddingLeft;

		/// <summary>
		/// Only group and width are kept: marginLeft, marginRight and order are ignored, whereas
		/// Odin's attribute stores them as its margins and order.
		/// </summary>
		public HorizontalGroupAttribute(string group, float width = 0f, int marginLeft = 0, int marginRight = 0, float order = 0f)
		{
			GroupID = group;
			Width = width;
		}
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class IndentAttribute : Attribute
	{
		public int IndentLevel;

		public IndentAttribute(int indentLevel = 1) { IndentLevel = indentLevel; }
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class LabelTextAttribute : Attribute
	{
		public string Text;

		public LabelTextAttribute(string text) { Text = text; }
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class LabelWidthAttribute : Attribute
	{
		public float Width;

		public LabelWidthAttribute(float width) { Width = width; }
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class ListDrawerSettingsAttribute : Attribute
	{
		public bool ShowIndexLabels;
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class MinValueAttribute : Attribute
	{
		public double MinValue;

		public MinValueAttribute(double minValue) { MinValue = minValue; }
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class OnValueChangedAttribute : Attribute
	{
		public string MethodName;
		public bool IncludeChildren;

		public OnValueChangedAttribute(string methodName, bool includeChildren = false)
		{
			MethodName = methodName;
			IncludeChildren = includeChildren;
		}
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class PropertyOrderAttribute : Attribute
	{
		public float Order;

		public PropertyOrderAttribute(float order) { Order = order; }
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class PropertyTooltipAttribute : Attribute
	{
		public string Tooltip;

		public PropertyTooltipAttribute(string tooltip) { Tooltip = tooltip; }
	}
}
