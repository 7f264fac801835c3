/// <summary>
/// Base for rage skills that holds starting and required rage, kept out of JSON, and scores 60
/// points per level.
/// </summary>
public class NuJiSkill : Skill {
    public NuJiSkill(int level) : base(level) { }

    [Newtonsoft.Json.JsonIgnore]
    public int startMp = 0;
    [Newtonsoft.Json.JsonIgnore]
    public int requestMp = 0;

    public override int ScorePerLevel()
    {
        return 60;
    }
    public override int Score()
    {
        return level * ScorePerLevel();
    }
}
