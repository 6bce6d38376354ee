// Stand-in for Unity's UnityEngine.SceneManagement: the namespace the scripts import (scenes load through Application.LoadLevelAsync).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}
