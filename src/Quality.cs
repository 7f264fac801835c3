//品质，与GameData.Quality_Common等同值
public enum Quality
{
    /// <summary>
    /// Each member equals its GameData constant, so casting between the two keeps the number.
    /// </summary>
    普通 = GameData.Quality_Common,
    灵异 = GameData.Quality_NotBad,
    延展 = GameData.Quality_Good,
    精良 = GameData.Quality_Better,
    超凡 = GameData.Quality_Best,
}
