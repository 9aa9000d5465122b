using System.Linq;
using ixvevo.OBVIZA.CPR;
using ixvevo.OBVIZA.CPR.Console;
using ixvevo.OBVIZA.CPR.Properties;
using ixvevo.OBVIZA.CPR.Wizard;
using ixvevo.Platform.Shared.Helper;
using Xunit;

namespace Security.Tests.Cpr
{
    /// <summary>
    /// The set-up wizard's page and review from the CPR wizard module, and the PIN rules.
    /// </summary>
    public class WizardTests : CprTest
    {
        private const string PageId = "6023BCFD-F4DB-4D9A-83F1-B9F7066697E5";
        private const string ReviewId = "6A246796-AC01-4DE8-B5F5-A3690CA1CA27";

        [Theory]
        [InlineData("admin", true)]
        [InlineData("wrong", false)]
        public void PageEnrolsWhenLeftAndReviewShowsWhetherItWorked(string biosPassword, bool completed)
        {
            WmiBiosEmulatorSettings.BiosPassword = "admin";
            var extensions = Extensions<CprCsmWizard>();
            var page = Extension<PageViewModel>(extensions, PageId);
            var review = Extension<ReviewViewModel>(extensions, ReviewId);
            var pageMetadata = extensions.Single(e => e.Value == page).Metadata;
            var reviewMetadata = extensions.Single(e => e.Value == review).Metadata;
            // Page and review share a parent, and the page comes first, so enrolment happens
            // before the review reads its result.
            Assert.Equal(reviewMetadata["ParentId"], pageMetadata["ParentId"]);
            Assert.True((int)pageMetadata["Order"] < (int)reviewMetadata["Order"]);

            page.Activate();
            page.EnableCprCheckBox = true;
            page.Password = Secure(biosPassword);
            page.Pin = Secure("1234");
            page.ConfirmPin = Secure("1234");
            // Leaving the page enrols; with a wrong BIOS password the enrolment fails and the
            // review is not completed.
            page.Deactivate(false);
            review.Activate();

            Assert.Equal(completed, review.IsCompleted);
        }

        /// <summary>
        /// Two digits give a length error, while letters and nine digits are refused with no
        /// message; only four matching digits can be submitted.
        /// </summary>
        [Theory]
        [InlineData("12", "12", "PinLengthError", false)]
        [InlineData("12a4", "12a4", null, false)]
        [InlineData("123456789", "123456789", null, false)]
        [InlineData("1234", "1235", "PinDoesNotMatchError", false)]
        [InlineData("1234", "1234", null, true)]
        public void PinDialogTakesFourToEightDigitsTwice(string pin, string confirmPin, string error, bool canSubmit)
        {
            var dialog = new TpmPinViewModel(Dialogs, true);
            dialog.Pin = Secure(pin);
            dialog.ConfirmPin = Secure(confirmPin);

            Assert.Equal(error == null ? string.Empty : Strings.ResourceManager.GetString(error), dialog.Error);
            Assert.Equal(canSubmit, dialog.CanSubmit);
        }

        [Fact]
        public void ForgotPinAndLearnMoreShowTheirText()
        {
            new TpmPinViewModel(Dialogs, false).ForgotPin();
            Extension<PageViewModel>(Extensions<CprCsmWizard>(), PageId).LearnMore();

            Assert.Equal(new[] { Strings.ForgotPinMessage, Strings.LearnMoreMessage }, Dialogs.Shown.Select(d => ((FormattedTextViewModel)d).FormattedText));
        }
    }
}
