/// <summary>
/// Whether enrichment work runs locally or against the live server, with values 0 and 1.
/// </summary>
public enum EnrichmentWorkProcess {
	LOCAL,
	SERVER_LIVE
}
