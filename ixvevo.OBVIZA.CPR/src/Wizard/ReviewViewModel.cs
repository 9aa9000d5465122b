/*
 * Declares a Caliburn.Micro screen as an ordered extension that, on each activation, copies the
 * page view model's completion flag into its own bindable IsCompleted.
 */
using Caliburn.Micro;

using ixvevo.OBVIZA.CPR.Logging;

namespace ixvevo.OBVIZA.CPR.Wizard
{
	[DigitalPersona.HPPT.Extension("6A246796-AC01-4DE8-B5F5-A3690CA1CA27",
		"BB2E9805-66DE-4592-83FE-D16484B7A08A", Order = 11)]
	public class ReviewViewModel : Screen, DigitalPersona.HPPT.IExtension
	{
		private bool _isCompleted;

		public bool IsCompleted
		{
			get { return _isCompleted; }
			set
			{
				// Equal values return early, so no change notification is raised.
				if (_isCompleted == value) return;
				_isCompleted = value;
				NotifyOfPropertyChange(nameof(IsCompleted));
			}
		}

		private readonly PageViewModel pageViewModel;

		public override string DisplayName => Properties.Strings.AppName;

		public ReviewViewModel(PageViewModel pageViewModel)
		{
			this.pageViewModel = pageViewModel;
		}

		protected override void OnActivate()
		{
			HpLogger.Log.TraceIn();
			base.OnActivate();
			// This is a one-time copy per activation, so later changes on the page view model
			// appear only after the next activation.
			IsCompleted = this.pageViewModel.IsCompleted;
			HpLogger.Log.TraceOut();
		}
	}
}
