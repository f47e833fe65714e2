/*
 * Builds the wording and request link for a window that tells the user which component, XML and
 * software versions a selected XML needs. The constructor fills the public string properties
 * before InitializeComponent runs.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;

namespace UniversalTools.Windows {
	/// <summary>
	/// Interaction logic for InstallInstructions.xaml
	/// </summary>
	public partial class InstallInstructions : Window {
		public string FirstLine { get; set; }
		public string FirstStep { get; set; }
		public string StepSix { get; set; }
		public string StepSeven { get; set; }
		public string StepEight { get; set; }
		public string Url { get; set; }

		public InstallInstructions(string neededCcVersion, string appName, string xmlVersionNeeded, string softwareVersionNeeded) {
			FirstLine = "The XML you have selected requires version " + neededCcVersion +
						" of our component. Please open version " + neededCcVersion +
						" of our component or follow the install directions below.";
			FirstStep = "Close " + appName;
			StepSix = "Change Custom Compoent XML version to " + xmlVersionNeeded;
			StepSeven = "Change Program to " + appName;
			StepEight = "Change Version to " + softwareVersionNeeded;
			// The query string carries xmlVersionNeeded, appName and softwareVersionNeeded in that
			// order, so "2.1", "App" and "5" end the link with
			// ?xmlVersion=2.1&program=App&version=5.
			Url = "https://portal.vendor.example/customer/softwarerequest" +
				  "?xmlVersion=" + xmlVersionNeeded + "&program=" + appName + "&version=" + softwareVersionNeeded;
			InitializeComponent();
		}

		private void Close_Click(object sender, RoutedEventArgs e) {
			Close();
		}

		private void Link1_RequestNavigate(object sender, RequestNavigateEventArgs e) {
			// Passes the clicked link's address to Process.Start so the system opens it outside
			// this window.
			Process.Start(e.Uri.ToString());
		}
	}
}
