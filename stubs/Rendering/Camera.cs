// Stand-in for UnityEngine.Camera (Unity engine): view settings and screen rays, nothing is rendered.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float orthographicSize = 5f;

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera cam in Object.FindObjectsOfType<Camera>())
                {
                    if (cam.isActiveAndEnabled && cam.CompareTag("MainCamera")) return cam;
                }
                return null;
            }
        }

        // Perspective ray from the camera position through a pixel of the screen.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float width = Screen.width > 0 ? Screen.width : 1;
            float height = Screen.height > 0 ? Screen.height : 1;
            float tanHalf = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = (pos.x / width * 2f - 1f) * tanHalf * (width / height);
            float y = (pos.y / height * 2f - 1f) * tanHalf;
            Vector3 direction = transform.TransformDirection(new Vector3(x, y, 1f));
            return new Ray(transform.position, direction);
        }
    }
}
