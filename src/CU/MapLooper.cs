using UnityEngine;
using CU.Manager;

namespace CU
{
    /// <summary>
    /// Keeps the map endless by shifting each piece by a whole map length once it drifts more than
    /// playerMargins ahead of or behind the submarine.
    /// </summary>
    public class MapLooper : MonoBehaviour
    {
		public float playerMargins = 30;
		public Transform[] mapPieces; // Array of map pieces
		public float xMargin; // Horizontal length of a map piece
		public float playerXPosition; // current sub X position

		private Vector3 replacedPosition;
		private void Start()
		{
			// Taken as last piece x minus first piece x, so it does not depend on where the
			// first piece sits; with pieces at 0 and 60 the shift is 60.
			xMargin = mapPieces[mapPieces.Length - 1].position.x - mapPieces[0].position.x; //Get the horizontal length of map
		}

        private void Update()
        {
			
			// The player may not exist yet on the first frames, so no piece moves until it does.
			if (PlayerControllerUnderwater.Transform == null)
            {
				return;
            }
			playerXPosition = PlayerControllerUnderwater.Transform.position.x; // get the X position of sub
			//Loop through every map piece in mapPieces array
			for (int i = 0; i < mapPieces.Length; i++)
			{
                if (mapPieces[i] == null)
                {
                    continue;
                }

				// Only one shift per frame per piece, so a piece far out of range is brought back
				// over several frames.
				if (mapPieces[i].position.x > playerXPosition + playerMargins) //Check if the piece is too far ahead and move it to back
				{
					replacedPosition = mapPieces[i].position;
					replacedPosition.x -= xMargin;
					mapPieces[i].position = replacedPosition;
				}
				else if (mapPieces[i].position.x < playerXPosition - playerMargins) //Check if sub has passed the piece and move it to front
				{
					replacedPosition = mapPieces[i].position;
					replacedPosition.x += xMargin;
					mapPieces[i].position = replacedPosition;
				}
			}
		}
	}
}
