/// <summary>
/// Where a house advert is shown; HouseAdPanel resumes play only at the continue prompt.
/// </summary>
public enum HouseAdLocation { Continue }
