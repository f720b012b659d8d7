/// <summary>
/// Server backend kind, network role from SOLO 0 to NOSERVER 3, and network type.
/// </summary>
public enum ServerTypeEnum
{
	Photon = 1,
	SFS = 2
}



public enum NetworkModeEnum
{
	SOLO = 0,
	HOST = 1,
	CLIENT = 2,
	NOSERVER = 3
}

public enum NetworkType
{
	UDP,
	TCP,
	NetworkReachableViaWiFi
}
