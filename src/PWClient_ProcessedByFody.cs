/// <summary>
/// Marker type whose constants record the weaving tool and embedding add-in versions.
/// </summary>
class PWClient_ProcessedByFody
{
    internal const string FodyVersion = "6.2.0.0";
    internal const string Costura = "4.1.0.0";
}
