using Caliburn.Micro;

using ixvevo.OBVIZA.VELLANEX.Logging;

namespace ixvevo.OBVIZA.VELLANEX.Wizard
{
	/// <summary>
	/// The second id is the parent id the wizard groups its pages under. Order 21 sets this page's
	/// place among them.
	/// </summary>
	[DigitalPersona.HPPT.Extension("797E49FA-8442-469C-8CF3-FB03517540A0",
		"BB2E9805-66DE-4592-83FE-D16484B7A08A", Order = 21)]
	public class ReviewViewModel : Screen, DigitalPersona.HPPT.IExtension
	{
		private bool _isCompleted;

		public bool IsCompleted
		{
			get { return _isCompleted; }
			set
			{
				// Setting an equal value raises no change notification.
				if (_isCompleted == value) return;
				_isCompleted = value;
				NotifyOfPropertyChange(nameof(IsCompleted));
			}
		}

		private readonly PageViewModel pageViewModel;

		public override string DisplayName => Properties.Strings.AppTitle;

		public ReviewViewModel(PageViewModel pageViewModel)
		{
			this.pageViewModel = pageViewModel;
		}

		protected override void OnActivate()
		{
			HpLogger.Log.TraceIn();
			base.OnActivate();
			// Copied on each activation: the page enrols when the wizard leaves it.
			IsCompleted = this.pageViewModel.IsCompleted;
			HpLogger.Log.TraceOut();
		}
	}
}
