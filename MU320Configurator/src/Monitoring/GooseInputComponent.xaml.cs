/*
 * Shows one GOOSE input as five child indicators: subscription status, subscription quality,
 * subscription test, process status and process quality. A caller fills
 * gooseInputComponentViewModel and then calls LoadAndUpdade, which copies its values into each
 * child's own view model. The same view model is also the DataContext, so XAML bindings on this
 * control and the copied child values come from one object.
 */
using MU320Configurator.ViewModel.Monitoring;
using System.Windows.Controls;

namespace MU320Configurator.View.Monitoring
{
    /// <summary>
    /// Lógica de interacción para GooseInputComponent.xaml
    /// </summary>
    public partial class GooseInputComponent : UserControl
    {
        /// <summary>
        /// Created once per control and never replaced, so callers can fill it directly before
        /// calling LoadAndUpdade.
        /// </summary>
        public GooseInputComponentViewModel gooseInputComponentViewModel = new GooseInputComponentViewModel();

        public GooseInputComponent()
        {
            InitializeComponent();
            // The DataContext is this same instance, so bindings see the values that LoadAndUpdade
            // copies out.
            this.DataContext = gooseInputComponentViewModel;
        }

        /// <summary>
        /// The children get copies rather than bindings, so this must run again whenever the view
        /// model changes.
        /// </summary>
        public void LoadAndUpdade()
        {
            // Fills the subscription statusComponent
            statusComponent.statusComponentViewModel.Disabled = !gooseInputComponentViewModel.SubscriptionIsOnAvailable;
            // Disabled is the inverse of availability; an unavailable subscription greys out the
            // indicator.
            statusComponent.statusComponentViewModel.IsOn = gooseInputComponentViewModel.SubscriptionIsOn;
            statusComponent.statusComponentViewModel.Name = gooseInputComponentViewModel.Name;
            statusComponent.statusComponentViewModel.UserLabel = gooseInputComponentViewModel.UserLabel;
            // All three status indicators in this control share this GOOSE input type.
            statusComponent.statusComponentViewModel.Type = Util.IOType.TYPE_GOOSE_INPUT;

            // Fills the subscription qualityComponent
            qualityComponent.qualityComponentViewModel.Disabled = !gooseInputComponentViewModel.SubscriptionQAvailable;
            qualityComponent.qualityComponentViewModel.Name = gooseInputComponentViewModel.Name;
            qualityComponent.qualityComponentViewModel.UserLabel = gooseInputComponentViewModel.UserLabel;
            qualityComponent.qualityComponentViewModel.Quality = gooseInputComponentViewModel.SubscriptionQuality;

            // Fills the subscription testComponent
            testComponent.statusComponentViewModel.Disabled = !gooseInputComponentViewModel.SubscriptionQAvailable;
            // The test state comes from the quality view model, read after its Quality was
            // assigned above, not from gooseInputComponentViewModel.
            testComponent.statusComponentViewModel.IsOn = qualityComponent.qualityComponentViewModel.IsSubscriptionTestOn;
            // IsTest marks this status indicator as the test one, unlike the other two.
            testComponent.statusComponentViewModel.IsTest = true;
            testComponent.statusComponentViewModel.Name = gooseInputComponentViewModel.Name;
            testComponent.statusComponentViewModel.UserLabel = gooseInputComponentViewModel.UserLabel;
            testComponent.statusComponentViewModel.Type = Util.IOType.TYPE_GOOSE_INPUT;

            // Fills the processStatusComponent
            processStatusComponent.statusComponentViewModel.Disabled = false;
            // Both process indicators are always enabled, whatever the subscription availability
            // flags say.
            processStatusComponent.statusComponentViewModel.IsOn = gooseInputComponentViewModel.IsOn;
            processStatusComponent.statusComponentViewModel.Name = gooseInputComponentViewModel.Name;
            processStatusComponent.statusComponentViewModel.UserLabel = gooseInputComponentViewModel.UserLabel;
            processStatusComponent.statusComponentViewModel.Type = Util.IOType.TYPE_GOOSE_INPUT;

            // Fills the processQualityComponent
            processQualityComponent.qualityComponentViewModel.Disabled = false;
            processQualityComponent.qualityComponentViewModel.Name = gooseInputComponentViewModel.Name;
            processQualityComponent.qualityComponentViewModel.UserLabel = gooseInputComponentViewModel.UserLabel;
            // Process quality uses Quality, while the subscription quality above uses
            // SubscriptionQuality.
            processQualityComponent.qualityComponentViewModel.Quality = gooseInputComponentViewModel.Quality;
        }
    }
}
