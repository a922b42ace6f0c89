// Stand-in for ProArtClrLib.Constants of the native monitor library: the monitor model names.
// They are upper case because DisplaySupportHelper upper-cases the reported name before it
// compares, and const because they are switch case labels.
namespace ProArtClrLib;

public static class Constants
{
    public const string PRODUCT_HA2441A = "HA2441A";
    public const string PRODUCT_HA2741A = "HA2741A";
    public const string PRODUCT_HA3281A = "HA3281A";
    public const string PRODUCT_MH2441A = "MH2441A";
    public const string PRODUCT_MH2741A = "MH2741A";
    public const string PRODUCT_MH3281A = "MH3281A";
    public const string PRODUCT_PA24ACRV = "PA24ACRV";
    public const string PRODUCT_PA24US = "PA24US";
    public const string PRODUCT_PA27DCE = "PA27DCE";
    public const string PRODUCT_PA27JCV = "PA27JCV";
    public const string PRODUCT_PA27UCDMR = "PA27UCDMR";
    public const string PRODUCT_PA27UCGE = "PA27UCGE";
    public const string PRODUCT_PA27UCX = "PA27UCX";
    public const string PRODUCT_PA27USD = "PA27USD";
    public const string PRODUCT_PA32DC = "PA32DC";
    public const string PRODUCT_PA32KCX = "PA32KCX";
    public const string PRODUCT_PA32QCV = "PA32QCV";
    public const string PRODUCT_PA32UCDM = "PA32UCDM";
    public const string PRODUCT_PA32UCDMR = "PA32UCDMR";
    public const string PRODUCT_PA32UCDMR_K = "PA32UCDMR-K";
    public const string PRODUCT_PA32UCE = "PA32UCE";
    public const string PRODUCT_PA32UCG = "PA32UCG";
    public const string PRODUCT_PA32UCR = "PA32UCR";
    public const string PRODUCT_PA32UCX = "PA32UCX";
    public const string PRODUCT_PA32UCXR = "PA32UCXR";
    public const string PRODUCT_PA32USD = "PA32USD";
    public const string PRODUCT_PQ079 = "PQ079";
    public const string PRODUCT_PQ07U = "PQ07U";
    public const string PRODUCT_PQ07UC = "PQ07UC";
    public const string PRODUCT_PQ099 = "PQ099";
    public const string PRODUCT_PQ09CF = "PQ09CF";
    public const string PRODUCT_PQ09U = "PQ09U";
    public const string PRODUCT_PQ09UC = "PQ09UC";
}
