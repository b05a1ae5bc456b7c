using System.Windows.Forms;

namespace QuataRo.Shared.Components.WizardBuilder
{
	/// <summary>
	/// How a page sets one of the wizard's buttons: TrueOverrideVisible shows it, FalseOverrideVisible
	/// leaves the page style's default, SkipOverrideVisible hides it.
	/// </summary>
	public enum enumOverrideBoolean
	{
		TrueOverrideVisible,
		FalseOverrideVisible,
		SkipOverrideVisible
	}

	/// <summary>
	/// InteriorOrLast: header, Back, Next and Cancel. Finish: the welcome image and the Finish button.
	/// </summary>
	public enum WizardPageStyle
	{
		InteriorOrLast,
		Finish
	}

	/// <summary>
	/// One page of a Wizard; Text is the title shown in the header.
	/// </summary>
	public class WizardPage : Panel
	{
		public enumOverrideBoolean BackVisible { get; set; } = enumOverrideBoolean.FalseOverrideVisible;
		public enumOverrideBoolean NextVisible { get; set; } = enumOverrideBoolean.FalseOverrideVisible;
		public enumOverrideBoolean CancelVisible { get; set; } = enumOverrideBoolean.FalseOverrideVisible;
		public WizardPage NextPage { get; set; }
		public WizardPage PreviousPage { get; set; }
		public WizardPageStyle Style { get; set; }
	}
}
