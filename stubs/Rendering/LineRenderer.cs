// Stand-in for UnityEngine.LineRenderer (Unity engine): the line's points and widths as plain state, nothing drawn.
namespace UnityEngine
{
    public sealed class LineRenderer : Renderer
    {
        private Vector3[] positions = new Vector3[2];
        public float startWidth = 1f;
        public float endWidth = 1f;

        // Changing the count keeps the points that still fit.
        public int positionCount
        {
            get => positions.Length;
            set
            {
                Vector3[] resized = new Vector3[System.Math.Max(0, value)];
                System.Array.Copy(positions, resized, System.Math.Min(positions.Length, resized.Length));
                positions = resized;
            }
        }

        // An index outside positionCount is refused with an error, as Unity does.
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            positions[index] = position;
        }

        public Vector3 GetPosition(int index) => positions[index];

        public void SetWidth(float start, float end)
        {
            startWidth = start;
            endWidth = end;
        }
    }
}
