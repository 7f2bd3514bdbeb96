using System.Windows.Controls;


namespace MU320Configurator.View
{
	/// <summary>
	/// Interaction logic for GradientLineUserControl.xaml
	/// </summary>
	public partial class GradientLineUserControl : UserControl
	{
		#region Public Methods
		/// <summary>
		/// Has no code-behind logic; the line is defined entirely in XAML.
		/// </summary>
		public GradientLineUserControl()
		{
			InitializeComponent();
		}
		#endregion
	}
}
