/// <summary>
/// Two values, with Male as zero and so the default.
/// </summary>
public enum InvestigatorGender
{
    Male,
    Female,
}
