namespace Zenvovex.Views
{
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using Telerik.Windows.Controls;
    using Zenvovex.Common;
    using Zenvovex.Models;
    using Zenvovex.ViewModels;

    /// <summary>
    /// Uses additional segments page
    /// </summary>
    public partial class EticketSegments : UserControl
    {
        /// <summary>
        /// Instamce of AdditionalSegment view model.
        /// </summary>
        AdditionalSegmentsVM additionalSegmentsVM = new AdditionalSegmentsVM();

        /// <summary>
        /// Additional segments collection.
        /// </summary>
        ObservableCollection<DgridSegment> sAdditionalSegmentList = new ObservableCollection<DgridSegment>();

        /// <summary>
        /// Initializes a new instance of the <see cref="EticketSegments"/> class.
        /// </summary>
        public EticketSegments()
        {
            this.InitializeComponent();
            // The grid rows come from the view model, while the checked rows are tracked
            // separately in sAdditionalSegmentList.
            this.dgridAdditionalSegments.ItemsSource = this.additionalSegmentsVM.FillAdditionalSegmentlist();
            // Clearing here stops segments chosen in an earlier window from carrying over when
            // this one is cancelled.
            PnrdataVM.Instance.AdditionalSelectedSegList.Clear();
        }

        /// <summary>
        ///  Select all segment checkbox click
        /// </summary>
        /// <param name="sender">Sender that triggers the click</param>
        /// <param name="e">Event arguments</param>
        private void ChkAllSeg_Click(object sender, RoutedEventArgs e)
        {
            CheckBox chkboxitem = sender as CheckBox;

            if (chkboxitem.IsChecked.Value)
            {
                // Cleared first so that checking all never adds a row twice.
                this.sAdditionalSegmentList.Clear();
                foreach (DgridSegment item in this.dgridAdditionalSegments.ItemsSource)
                {
                    this.sAdditionalSegmentList.Add(item);
                    // GetCellContent gives null for rows that have not been realised, so those
                    // boxes stay visually unchecked even though their rows are in the list.
                    chkboxitem = this.dgridAdditionalSegments.Columns[0].GetCellContent(item) as CheckBox;
                    if (chkboxitem != null)
                    {
                        chkboxitem.IsChecked = true;
                    }
                }
            }
            else
            {
                foreach (DgridSegment item in this.dgridAdditionalSegments.ItemsSource)
                {
                    chkboxitem = this.dgridAdditionalSegments.Columns[0].GetCellContent(item) as CheckBox;
                    if (chkboxitem != null)
                    {
                        chkboxitem.IsChecked = false;
                    }
                }
                this.sAdditionalSegmentList.Clear();
            }
        }

        /// <summary>
        /// Segment select checkbox check
        /// </summary>
        /// <param name="sender">Sender that triggers the change</param>
        /// <param name="e">Event arguments</param>
        private void ChkSeg_Click(object sender, RoutedEventArgs e)
        {
            CheckBox cBox = sender as CheckBox;
            bool? value = cBox.IsChecked;

            DgridSegment dgridData = cBox.DataContext as DgridSegment;

            if (value.Value == true)
            {
                // The header checkbox may already have added this row, so the check prevents a
                // duplicate.
                if (this.sAdditionalSegmentList.Contains(dgridData) == false)
                {
                    this.sAdditionalSegmentList.Add(dgridData);
                }
            }
            else
            {
                // Remove does nothing when the row is absent, so unchecking an unlisted row is
                // harmless.
                this.sAdditionalSegmentList.Remove(dgridData);
            }
        }

        /// <summary>
        /// Additional segments button click
        /// </summary>
        /// <param name="sender">Sender that triggers the click</param>
        /// <param name="e">Event arguments</param>
        private void BtnAdditionalSegments_Click(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow((DependencyObject)sender);
            // The list is handed over by reference rather than copied, which is how the selection
            // reaches PnrdataVM.
            PnrdataVM.Instance.AdditionalSelectedSegList = this.sAdditionalSegmentList;
            // Window.GetWindow returns null when the control is not hosted in a window; the
            // selection is still stored in that case.
            if (window != null)
            {
                window.Close();
            }
        }
    }
}
