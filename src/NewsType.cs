//新闻类型
public enum NewsType
{
    /// <summary>
    /// The members have implicit values 0 to 3, so inserting a member renumbers the later ones.
    /// </summary>
    NoLimt,
    CurCity,
    CityBefore,
    Monster,
}
