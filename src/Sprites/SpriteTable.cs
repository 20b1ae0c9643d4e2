using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace Seldatec.Grover.Sprites
{
    /// <summary>
    /// Implements a linked list of sprites to render to the screen. The zorder is either increased
    /// or decreased when a sprite is brought to the front or send to the back.
    /// The double handling is deliberate - sprite rendering order is based on the position in the
    /// LinkedList. If the current working position of the desired element is in the desired position,
    /// it remains there and no movement happens, so its safe to call BringToFront or SendToBack multiple times.
    /// </summary>
    public class SpriteTable
    {
        /// <summary>
        /// The dictionary gives lookup by id. The linked list sets the draw order: first is drawn
        /// first and so sits at the back.
        /// </summary>
        private Dictionary<string, SpriteBase> d_sprites = new Dictionary<string, SpriteBase>();
        private LinkedList<SpriteBase> ll_sprites = new LinkedList<SpriteBase>();

        /// <summary>
        /// Returns a sprite assigned id.
        /// </summary>
        public SpriteBase this[string id]
        {
            get
            {
                // An unknown id throws KeyNotFoundException.
                return d_sprites[id];
            }
        }

        /// <summary>
        /// Adds a sprite with a defined ID. If you use the same sprite ID twice, you will receive a
        /// red screen error and the program will bugger off to the error screen. If the sprite ID
        /// does not exist when Get is called, the program will also error and get you off.
        /// </summary>
        /// <param name="sprite">Sprite object</param>
        /// <param name="id">Sprite ID</param>
        public void Add(string id, SpriteBase sprite)
        {
            d_sprites.Add(id, sprite);
            ll_sprites.AddLast(sprite);
        }
        /// <summary>
        /// Increases the zorder of a sprite so that it becomes the front maybe.
        /// </summary>
        public void BringToFront(string id)
        {
            bool finished = false;
            LinkedListNode<SpriteBase> current = ll_sprites.First;
            // The sprite is looked up by id first, so an unknown id throws before the list is
            // changed.
            SpriteBase sprite = d_sprites[id];

            // This loop assumes the list is not empty. If it is, current starts as null and the
            // first Value access throws.
            while (finished == false)
            {
                if (current.Value.Equals(sprite) != true)
                {
                    current = current.Next;
                }
                else
                {
                    // The node is removed before the sprite is re-added at the end, so the sprite
                    // appears in the list only once.
                    ll_sprites.Remove(current);
                    ll_sprites.AddLast(sprite);
                    finished = true;
                }
                // If the sprite is not in the list, the walk stops at the end and nothing is
                // moved.
                if (current == null) finished = true;
            }
        }

        /// <summary>
        /// Decreases the zorder of a sprite so that it becomes the back maybe.
        /// </summary>
        public void SendToBack(string id)
        {
            bool finished = false;
            LinkedListNode<SpriteBase> current = ll_sprites.First;
            SpriteBase sprite = d_sprites[id];

            while (finished == false)
            {
                if (current.Value.Equals(sprite) != true)
                {
                    current = current.Next;
                }
                else
                {
                    ll_sprites.Remove(current);
                    ll_sprites.AddFirst(sprite);
                    finished = true;
                }
                if (current == null) finished = true;
            }
        }

        /// <summary>
        /// Performs a sprite render operation on all sprites in the table. Its expensive and slow,
        /// but convenient. Have implemented a visibility switch in this class
        /// </summary>
        public void Render(SpriteBatch batch)
        {
            // Sprites are drawn in list order, so later entries are painted over earlier ones.
            foreach (SpriteBase sprite in ll_sprites)
            {
                if (sprite.Visible == true)
                {
                    sprite.Render(batch);
                }
            }
        }

        /// <summary>
        /// Checks if a sprite contains an ID and returns true or false. This is used to check if there
        /// is a sprite with that ID and to decide whether or not to recreate a sprite.
        /// </summary>
        public bool Contains(string id)
        {
            return d_sprites.ContainsKey(id);
        }

        /// <summary>
        /// Deletes a sprite with an id from the id lookup table and the draw list
        /// </summary>
        public void Remove(string id)
        {
            SpriteBase sprite;
            if (d_sprites.TryGetValue(id, out sprite)) ll_sprites.Remove(sprite);
            d_sprites.Remove(id);
        }
    }
}
