namespace Service.Mapping.Forms
{
    /// <summary>
    /// The sizes of the map labels offered by the form. The map's own scale is the form's
    /// LabelScaleBase plus LabelScaleTick times this value.
    /// </summary>
    public enum LabelScale
    {
        Small = 0,
        Medium = 1,
        Large = 2,
    }
}
