using UnityEngine;

/// <summary>
/// On the UI root ("UI"): the arcade button's action. The how-to-play pages come first while the
/// player has not seen them (their last page starts the game, see Startup.SetupTutorialSecondScreen);
/// after that the button builds the World on the main camera and starts it.
/// </summary>
public class CreateGameplayScene : MonoBehaviour
{
    public void CreateWorld()
    {
        TellarenGameCenterManager gc_manager = TellarenGameCenterManager.GetInstance();

        if (gc_manager && !gc_manager.GetHowToPlaySeenFlag())
        {
            gc_manager._game_after_tutorial = true;
            UIPanelManager.instance.BringIn("howToPanel_page1");
            return;
        }

        Camera main_camera = Camera.main;
        World world = main_camera.GetComponent<World>();
        if (world == null)
        {
            world = main_camera.gameObject.AddComponent<World>();
        }
        world.Create();
    }
}
