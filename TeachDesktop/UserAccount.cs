using Newtonsoft.Json;

/// <summary>
/// The signed-in account as the server's client-settings endpoint reports it.
/// </summary>
public sealed class UserAccount
{
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("email")]
    public string Email { get; set; }

    [JsonProperty("authenticated")]
    public bool Authenticated { get; set; }
}
