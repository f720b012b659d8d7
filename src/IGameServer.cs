/*
 * Contract for a network game server: setup, connecting and disconnecting, a polling update,
 * sending route points and objects, and registering locations.
 */
using System;

public interface IGameServer
{
	void Init();
    void InitMode(bool mode);
    void Connect();
    void Disconnect();
    void Update();
    void sendRoutePoint(NavInfo nav);
    void HostTA();
    /// <summary>
    /// Takes a geographic longitude and latitude together with the matching Unity-space x and y.
    /// </summary>
    void RegisterMyLocation(double lon, double lat, float unityX, float unityY);
    void RegisterMyCurLocation(float unityX, float unityY);
    void CreateSurface();
    void JoinTA(int room_id);
    void OnApplicationQuit();
    void sendObject(System.Object HostData);
    void sendObject(System.Object HostData, string cmd);
}
