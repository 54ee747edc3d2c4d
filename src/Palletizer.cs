/*
 * A component whose constructor, Start and Update perform no work.
 */
using UnityEngine;

public class Palletizer : MonoBehaviour {
	public Palletizer() {
		
	}
	void Start() {
		
	}

	void Update() {
		
	}
}
