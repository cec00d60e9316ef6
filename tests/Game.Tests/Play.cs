using System.Net;
using System.Net.Sockets;

namespace Game.Tests
{
	/// <summary>
	/// What the host does for the tests that run the game: frames, taps and keys, and a free port
	/// on this machine for the server stand-in.
	/// </summary>
	internal static class Play
	{
		internal static void Frames(int n)
		{
			for (int i = 0; i < n; i++)
			{
				UnityEngine.Engine.Frame();
				UnityEngine.Frame.Next();
			}
		}

		// A tap at game point x,y (from the top), as the host's "tap" does.
		internal static void Tap(float x, float y)
		{
			UnityEngine.Input.SetTouch(UnityEngine.TouchPhase.Began, x, UnityEngine.Screen.height - y);
			Frames(1);
			UnityEngine.Input.SetTouch(UnityEngine.TouchPhase.Ended, x, UnityEngine.Screen.height - y);
			Frames(1);
		}

		internal static void Key(UnityEngine.KeyCode key)
		{
			UnityEngine.Input.SetKey(key, true);
			Frames(1);
			UnityEngine.Input.SetKey(key, false);
			Frames(1);
		}

		internal static int FreePort()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}
	}
}
