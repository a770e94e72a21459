using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZendaRa;

/// <summary>
/// The root objects of the home scene (the scene file itself is engine data): the main camera,
/// the event system, the UI root canvas, the object that boots the scene, and the tutorial
/// overlay.
/// </summary>
public static class HomeScene
{
    public const string Name = "HomeScene";

    public static void Build()
    {
        var center = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);

        var camera = new GameObject("Main Camera", typeof(Camera));
        camera.tag = "MainCamera";
        camera.transform.position = center;

        new GameObject("EventSystem", typeof(EventSystem));

        var canvas = new GameObject("Canvas", typeof(Canvas), typeof(GraphicRaycaster));
        canvas.layer = LayerMask.NameToLayer("UI");
        canvas.transform.position = center;

        new GameObject("HomeSceneManager", typeof(HomeSceneManager));

        GameObject guide = Object.Instantiate(Resources.Load<GameObject>("Guide/GuideCanvas"));
        guide.name = "GuideCanvas";
        guide.transform.position = center;
    }
}
