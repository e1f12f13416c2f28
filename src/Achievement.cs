/// <summary>
/// Eight achievement identifiers, unnumbered, so ACH_MEDAL is 0 through ACH_STAR_CRUSHER at 7.
/// </summary>
public enum Achievement {ACH_MEDAL, ACH_SPORTSCAR, ACH_RETIREMENT, ACH_GRAVITY, ACH_LASERS, ACH_DEEP_DOZEN, ACH_FULLY_LOADED, ACH_STAR_CRUSHER};
