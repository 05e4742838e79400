/*
 * Ordered frames of one named animation, keeping each frame's ID equal to its position in the
 * list. AddFrame gives a new frame the next index, and RemoveFrame renumbers the remaining frames
 * after a removal.
 */
using System.Collections.Generic;

namespace Resources.Sprites
{
    public class SpriteAnimation
    {
        private string name;
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }
        private List<SpriteFrame> frameList;
        public List<SpriteFrame> Frames
        {
            get { return this.frameList; }
            // Assigning a new list keeps its frames' IDs as they are; they are not renumbered.
            set { this.frameList = value; }
        }
        public int FrameCount
        {
            get { return this.frameList.Count; }
        }
        public SpriteAnimation()
        {
            this.name = "";
            this.frameList = new List<SpriteFrame>();
        }
        public SpriteAnimation(string newName)
        {
            this.name = newName;
            this.frameList = new List<SpriteFrame>();
        }
        public void AddFrame(SpriteFrame frame)
        {
            frame.ID = this.frameList.Count;
            this.frameList.Add(frame);
        }
        public void RemoveFrame(SpriteFrame frame)
        {
            this.frameList.Remove(frame);
            //now renumber the indexes
            for (int i = 0; i < this.frameList.Count; i++)
            {
                // After removing frame 1 from frames 0, 1 and 2, the old frame 2 becomes ID 1.
                this.frameList[i].ID = i;
            }
        }
        public void ClearFrames()
        {
            this.frameList.Clear();
        }
    }
}
