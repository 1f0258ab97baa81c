/*
 * TmxObject subclass that stores the raw horizontal and vertical flip flags and the tile's width
 * and height in Unity units, grouped under inspector headers.
 */
using System;
using UnityEngine;

namespace Tiled2Unity
{
    public class TileObject : TmxObject
    {
        [Header("Tmx Tile Object Properties (Raw Data)")]
        public bool TmxFlippingHorizontal;
        public bool TmxFlippingVertical;

        [Header("Tile Object Properties")]
        [Tooltip("Imported Tile Width (after scaling and transforms applied)")]
        public float TileWidth; // width in Unity units
        [Tooltip("Imported Tile Height (after scaling and transforms applied)")]
        public float TileHeight; // height in Unity units
    }
}
