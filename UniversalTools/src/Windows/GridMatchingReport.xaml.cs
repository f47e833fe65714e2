/*
 * A window with no logic beyond loading the content defined in its markup.
 */
namespace UniversalTools.Windows;

using global::UniversalTools.Models.Configuration;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Interaction logic for GridMatchingReport.xaml
/// </summary>
public partial class GridMatchingReport : Window
{
    public GridMatchingReport()
    {
        InitializeComponent();
    }
}
