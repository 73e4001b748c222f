/// <summary>
/// Cloud regions as plain codes (au 5, none 4) and as combinable bit flags.
/// </summary>
public enum CloudRegionCode
{
    eu,
    us,
    asia,
    jp,
    au = 5,
    none = 4,
}

[System.Flags]
public enum CloudRegionFlag
{
    eu = 1,
    us = 2,
    asia = 4,
    jp = 8,
    au = 16,
}
