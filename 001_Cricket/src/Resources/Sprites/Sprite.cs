/*
 * A named sprite that stores its animations in a dictionary keyed by each animation's Name. Adding
 * an animation whose name is already present replaces the stored one, and a null animation is
 * ignored. Removal also goes by name, so it drops whatever is stored under that name, even a
 * different object.
 */
using System.Collections.Generic;

namespace Resources.Sprites
{
    public class Sprite
    {
        private string name;
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }
        private Dictionary<string, SpriteAnimation> animationList;
        /// <summary>
        /// Returns the live dictionary, so changes made through it skip AddAnimation's replace and
        /// null rules.
        /// </summary>
        public Dictionary<string, SpriteAnimation> Animations
        {
            get { return this.animationList; }
        }
        public int AnimationCount
        {
            // Counts distinct animation names, since adding a duplicate name replaces rather than
            // adds.
            get { return this.animationList.Keys.Count; }
        }
        public Sprite()
        {
            this.name = "";
            this.animationList = new Dictionary<string, SpriteAnimation>();
        }
        public Sprite(string newName)
        {
            this.name = newName;
            this.animationList = new Dictionary<string, SpriteAnimation>();
        }

        public void AddAnimation(SpriteAnimation animation)
        {
            if (animation != null)
            {
                if(!this.animationList.ContainsKey(animation.Name))
                {
                    this.animationList.Add(animation.Name, animation);
                }
                else
                {
                    this.animationList[animation.Name] = animation;
                }
            }
        }
        public void RemoveAnimation(SpriteAnimation animation)
        {
            if (this.animationList.ContainsKey(animation.Name))
            {
                this.animationList.Remove(animation.Name);
            }
        }
        public void ClearAnimations()
        {
            this.animationList.Clear();
        }
    }
}
