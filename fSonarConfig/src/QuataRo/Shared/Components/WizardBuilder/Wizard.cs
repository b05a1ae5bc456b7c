/*
 * Hosts an ordered list of pages and shows one at a time, and SwitchTo is the single path for
 * every page change. Back and Next use a page's explicit PreviousPage or NextPage link, or else
 * its neighbour in Pages. Each switch raises BeforeSwitchPages, which can cancel it. It then makes
 * only the target page visible, lays out the header, welcome image and buttons for the page's
 * style, and raises AfterSwitchPages. Finish and Cancel set the hosting form's DialogResult and
 * close it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace QuataRo.Shared.Components.WizardBuilder
{
	/// <summary>
	/// Wizard control: shows one of its pages at a time under a header (HeaderImage and the page's
	/// Text), or beside WelcomeImage on a Finish page, with Back, Next, Cancel and Finish buttons.
	/// </summary>
	public class Wizard : UserControl
	{
		/// <summary>
		/// On the first switch there is no current page, so OldPage is null and OldIndex is -1
		/// because IndexOf(null) finds nothing.
		/// </summary>
		public class BeforeSwitchPagesEventArgs : EventArgs
		{
			public WizardPage OldPage { get; internal set; }
			public int OldIndex { get; internal set; }
			public int NewIndex { get; internal set; }
			public bool Cancel { get; set; }
		}

		public class AfterSwitchPagesEventArgs : EventArgs
		{
			public WizardPage NewPage { get; internal set; }
		}

		public delegate void BeforeSwitchPagesEventHandler(object sender, BeforeSwitchPagesEventArgs e);
		public delegate void AfterSwitchPagesEventHandler(object sender, AfterSwitchPagesEventArgs e);

		public event BeforeSwitchPagesEventHandler BeforeSwitchPages;
		public event AfterSwitchPagesEventHandler AfterSwitchPages;

		/// <summary>
		/// The order of this list gives the default Back and Next neighbours of each page.
		/// </summary>
		public readonly List<WizardPage> Pages = new List<WizardPage>();
		public Button buttonBack = new Button(), buttonNext = new Button(), buttonCancel = new Button(), buttonFinish = new Button();

		private readonly Panel header = new Panel();
		private readonly FlowLayoutPanel buttons = new FlowLayoutPanel();
		private readonly Label title = new Label();
		private readonly PictureBox headerPicture = new PictureBox(), welcomePicture = new PictureBox();
		private WizardPage current;

		public Wizard()
		{
			header.Dock = DockStyle.Top;
			header.Height = 58;
			header.BackColor = SystemColors.Window;
			headerPicture.Dock = DockStyle.Right;
			headerPicture.Width = 58;
			headerPicture.SizeMode = PictureBoxSizeMode.CenterImage;
			title.Dock = DockStyle.Fill;
			title.Padding = new Padding(12, 0, 0, 0);
			title.TextAlign = ContentAlignment.MiddleLeft;
			title.Font = new Font(Font, FontStyle.Bold);
			header.Controls.Add(title);
			header.Controls.Add(headerPicture);

			welcomePicture.Dock = DockStyle.Left;
			welcomePicture.Width = 164;
			welcomePicture.SizeMode = PictureBoxSizeMode.StretchImage;

			buttons.Dock = DockStyle.Bottom;
			buttons.Height = 44;
			buttons.Padding = new Padding(0, 8, 8, 0);
			// Right to left: the buttons read Back, Next, Finish, Cancel; hidden ones take no room.
			buttons.FlowDirection = FlowDirection.RightToLeft;
			foreach (var b in new[] { buttonCancel, buttonFinish, buttonNext, buttonBack })
			{
				b.Size = new Size(85, 25);
				buttons.Controls.Add(b);
			}
			// With the right-to-left flow Cancel sits rightmost, and its wider left margin sets it
			// apart from Finish and the others.
			buttonCancel.Margin = new Padding(12, 3, 3, 3);
			buttonBack.Text = "< Назад";
			buttonNext.Text = "Далее >";
			buttonFinish.Text = "Готово";
			buttonCancel.Text = "Отмена";
			// On the first page with no PreviousPage link the target is -1, which SwitchTo
			// ignores, so Back does nothing.
			buttonBack.Click += (s, e) => SwitchTo(current.PreviousPage != null ? Pages.IndexOf(current.PreviousPage) : Pages.IndexOf(current) - 1);
			// Past the last page the target equals Pages.Count, and a NextPage that is not in
			// Pages gives -1; SwitchTo ignores both.
			buttonNext.Click += (s, e) => SwitchTo(current.NextPage != null ? Pages.IndexOf(current.NextPage) : Pages.IndexOf(current) + 1);
			buttonFinish.Click += (s, e) => Close(DialogResult.OK);
			buttonCancel.Click += (s, e) => Close(DialogResult.Cancel);

			Controls.Add(header);
			Controls.Add(welcomePicture);
			Controls.Add(buttons);
		}

		public Image HeaderImage
		{
			get { return headerPicture.Image; }
			set { headerPicture.Image = value; }
		}

		public Image WelcomeImage
		{
			get { return welcomePicture.Image; }
			set { welcomePicture.Image = value; }
		}

		/// <summary>
		/// Page code can clear this to keep the user from moving on until its input is complete.
		/// </summary>
		public bool NextEnabled
		{
			get { return buttonNext.Enabled; }
			set { buttonNext.Enabled = value; }
		}

		/// <summary>
		/// Shows the page after BeforeSwitchPages (unless cancelled), then raises AfterSwitchPages.
		/// </summary>
		public void ActivatePage(WizardPage page)
		{
			SwitchTo(Pages.IndexOf(page));
		}

		private void SwitchTo(int newIndex)
		{
			// An out-of-range index returns before any event is raised, so the current page stays
			// as it is.
			if (newIndex < 0 || newIndex >= Pages.Count) return;

			var before = new BeforeSwitchPagesEventArgs { OldPage = current, OldIndex = Pages.IndexOf(current), NewIndex = newIndex };
			BeforeSwitchPages?.Invoke(this, before);
			if (before.Cancel) return;

			current = Pages[newIndex];
			foreach (var p in Pages)
			{
				p.Visible = p == current;
			}
			current.Dock = DockStyle.Fill;
			current.BringToFront();

			// A Finish page trades the header for the welcome image and shows only the Finish
			// button unless a page override turns Back, Next or Cancel back on.
			bool finish = current.Style == WizardPageStyle.Finish;
			header.Visible = !finish;
			welcomePicture.Visible = finish;
			title.Text = current.Text;
			buttonBack.Visible = Shown(current.BackVisible, !finish);
			buttonNext.Visible = Shown(current.NextVisible, !finish);
			buttonCancel.Visible = Shown(current.CancelVisible, !finish);
			buttonFinish.Visible = finish;

			AfterSwitchPages?.Invoke(this, new AfterSwitchPagesEventArgs { NewPage = current });
		}

		/// <summary>
		/// TrueOverrideVisible always shows the button, FalseOverrideVisible uses the style
		/// default, and SkipOverrideVisible hides it; for example, Back on a Finish page is hidden
		/// under FalseOverrideVisible but shown under TrueOverrideVisible.
		/// </summary>
		private static bool Shown(enumOverrideBoolean value, bool styleDefault)
		{
			return value == enumOverrideBoolean.TrueOverrideVisible || (value == enumOverrideBoolean.FalseOverrideVisible && styleDefault);
		}

		/// <summary>
		/// When the control is not on a form, nothing happens.
		/// </summary>
		private void Close(DialogResult result)
		{
			Form f = FindForm();
			if (f != null)
			{
				f.DialogResult = result;
				f.Close();
			}
		}
	}
}
