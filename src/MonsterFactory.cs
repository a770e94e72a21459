using UnityEngine;
using UnityEngine.UI;
using LitJson;
using ZendaRa.StrategyGameKit;
using DG.Tweening;


/// <summary>
/// The class has only empty Start and Update methods.
/// </summary>
public class MonsterFactory : MonoBehaviour {



	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
