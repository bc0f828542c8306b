/*
 * Quits the application from a menu button; the editor ignores the call.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{
    public void Quit()
    {
        Application.Quit();
    }
}
