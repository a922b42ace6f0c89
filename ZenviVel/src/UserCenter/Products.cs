namespace ZenviVel.UserCenter;

/// <summary>
/// A product record of the product registration service; the lowercase names are the JSON names.
/// </summary>
public class Products
{
    public string model { get; set; } = string.Empty;
    public string serial_no { get; set; } = string.Empty;
    public string register_date { get; set; } = string.Empty;
    public string type { get; set; } = string.Empty;
    /// <summary>
    /// Absolute path or URI of the product image; empty shows the default image.
    /// </summary>
    public string ProductImgFilePath { get; set; } = string.Empty;
}
