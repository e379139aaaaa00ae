// Stands in for the particle renderer script on the scene object "Particle2". It draws nothing;
// each make_particle2 request is recorded as "effect,name,mode,x,y,z" and written to standard error.
using System.Collections.Generic;
using UnityEngine;

public class ParticleScript2 : MonoBehaviour {
	public static List<string> requests = new List<string>();

	public void make_particle2(string efe_name, float x, float y, float z, float size_x, float size_y, float size_z, float rot_y, float x_vec, Vector3 tag, Vector3 tag2, float vol, string par_name, int mode, bool mo_flg) {
		requests.Add(efe_name + "," + par_name + "," + mode + "," + x + "," + y + "," + z);
		System.Console.Error.WriteLine("particle: " + requests[requests.Count - 1]);
	}
}
