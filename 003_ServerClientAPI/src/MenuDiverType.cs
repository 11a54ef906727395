/// <summary>
/// Six members numbered 0 to 5, each tagged with an Alias string.
/// </summary>
public enum MenuDiverType
{
    [Alias("logo_team")] Team,
    [Alias("logo_leader_select")] Leader,
    [Alias("logo_powerup")] Powerup,
    [Alias("parameter_alpha_text")] Parameter,
    [Alias("logo_evolve")] Evolve,
    [Alias("logo_diverlist")] list,
}
