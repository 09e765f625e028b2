namespace plcsim
{
    /// <summary>
    /// The area of an IO; files hold these names
    /// </summary>
    public enum dataArea { Input, Output, Memory, Constant };
}
