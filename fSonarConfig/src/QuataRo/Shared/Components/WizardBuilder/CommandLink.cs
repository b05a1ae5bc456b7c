/*
 * A flat, borderless, dark-blue button with its image before its text, where the image and the
 * text each get their own vertical alignment. The VerticalAlign properties translate into the
 * button's left-anchored ContentAlignment values.
 */
using System.Drawing;
using System.Windows.Forms;

namespace QuataRo.Shared.Components.WizardBuilder
{
	/// <summary>
	/// Flat button in command link style: image on the left, text beside it, each aligned vertically.
	/// </summary>
	public class CommandLink : Button
	{
		public enum VerticalAlign
		{
			Top,
			Middle,
			Bottom
		}

		private VerticalAlign imageVerticalAlign = VerticalAlign.Middle, textVerticalAlign = VerticalAlign.Middle;

		public CommandLink()
		{
			FlatStyle = FlatStyle.Flat;
			FlatAppearance.BorderSize = 0;
			ForeColor = Color.DarkBlue;
			TextImageRelation = TextImageRelation.ImageBeforeText;
			// These go through the property setters rather than the fields, so ImageAlign and
			// TextAlign are set to MiddleLeft from the start.
			ImageVerticalAlign = VerticalAlign.Middle;
			TextVerticalAlign = VerticalAlign.Middle;
		}

		public VerticalAlign ImageVerticalAlign
		{
			get { return imageVerticalAlign; }
			set { imageVerticalAlign = value; ImageAlign = Left(value); }
		}

		public VerticalAlign TextVerticalAlign
		{
			get { return textVerticalAlign; }
			set { textVerticalAlign = value; TextAlign = Left(value); }
		}

		/// <summary>
		/// Maps Top to TopLeft and Bottom to BottomLeft; every other value becomes MiddleLeft.
		/// </summary>
		private static ContentAlignment Left(VerticalAlign v)
		{
			return v == VerticalAlign.Top ? ContentAlignment.TopLeft : v == VerticalAlign.Bottom ? ContentAlignment.BottomLeft : ContentAlignment.MiddleLeft;
		}
	}
}
