namespace ralsaLio.ViewModels
{
    /// <summary>
    /// What is happening to the receipt line the cash box last touched.
    /// </summary>
    public enum DocumentItemState
    {
        None,
        SelectedForChange
    }
}
