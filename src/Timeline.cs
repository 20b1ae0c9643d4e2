/*
 * Builds and runs the sequence of scenes described by a parsed script. LoadTimelineEffects lays
 * the scenes end to end in time, applying overlaps and restart labels, links jump targets and
 * creates each scene's effects; Update then updates every active scene and performs jumps, and
 * Draw draws the active ones while flipping the shared render target once per scene. Scene times
 * are script units multiplied by TimelineMultiplier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Seldatec.Grover.GroverScript;
using Seldatec.Grover.Sprites;

namespace Seldatec.Grover
{
    public class TimeLine : IDisposable
    {
        /// <summary>
        /// Converts script time units to clock units: a scene of 5 units lasts 5000000.
        /// </summary>
        public const long TimelineMultiplier = 1000000;

        private ContentManager m_content;
        private GGraphics m_graphics;
        private GScript m_script;
        private int m_scenePointer;

        private List<TimeScene> m_scenes = new List<TimeScene>();

        private TimeLine()
        {
        }

        public TimeLine(GGraphics graphics, ContentManager content, GScript script)
        {
            m_content = content;
            m_graphics = graphics;
            m_script = script;
        }

        public void Reset()
        {
            foreach (var scene in m_scenes)
            {
                scene.ResetScene();
            }

            // Scenes are rewound, but the clock is not changed here.
            m_scenePointer = 0;
        }

        public void LoadTimelineEffects()
        {
            var factory = new EffectFactory(m_graphics, m_content);

            Debug.Enabled = m_script.DebugEnable;
            Debug.Verbose = m_script.DebugVerbose;

            // Setup all scenes
            int count = 1;
            long curTime = 0;
            long curEndTime = 0;
            TimeScene curScene;

            m_scenePointer = 0;

            foreach (var scene in m_script.Scenes)
            {
                //reset scenes if scene label (beginning with !) encountered
                if (!string.IsNullOrWhiteSpace(scene.Label) && scene.Label.StartsWith("!"))
                {
                    // A label starting with "!" discards every scene built so far and restarts
                    // time and numbering at zero, so only the scenes from the last such label on
                    // are kept.
                    m_scenes.Clear();
                    count = 1;
                    curTime = 0;
                }

                curEndTime = curTime + scene.Duration;

                #region Overlap Control
                if (scene.Overlap > 0)
                {
                    var shiftBack = scene.Overlap;
                    // Durations 5 then 3 with an overlap of 1 give spans 0 to 5 and 4 to 7, and
                    // the next scene starts at 7.
                    curTime -= (shiftBack);
                    curEndTime -= shiftBack;
                }
                #endregion

                // Unlabelled scenes are numbered 1, 2, 3 in order; labelled scenes do not use up a
                // number.
                curScene = new TimeScene()
                {
                    ID = (!string.IsNullOrWhiteSpace(scene.Label)) ? scene.Label : (count++).ToString(),
                    StartTime = curTime * TimelineMultiplier,
                    EndTime = curEndTime * TimelineMultiplier,
                    DebugMessage = scene.RuntimeDebugComment,
                    Graphics = m_graphics
                };

                m_scenes.Add(curScene);

                //assign goto id if scene has one
                if (!string.IsNullOrWhiteSpace(scene.GotoLabel))
                {
                    //search for id
                    for (int x = 0; x < m_scenes.Count; x++)
                    {
                        // Only scenes already added, this one included, are searched, so a jump
                        // can only target an earlier or the same scene; with no match GotoScenePtr
                        // keeps the scene's default.
                        if (scene.GotoLabel == m_scenes[x].ID)
                        {
                            //found the scene label
                            curScene.GotoScenePtr = x;
                            break;
                        }
                    }

                }
                else
                {
                    curScene.GotoScenePtr = -1;
                }

                //process each effect in scene
                foreach (var effect in scene.Effects)
                {
                    //create the effect
                    var fxnew = factory.Create(effect, curScene);
                    curScene.Events.Add(fxnew);
                }

                // The next scene starts where this one ends after any overlap shift.
                curTime = curEndTime;
            }
        }

        public bool Update()
        {
            long startTime = 0;
            string currentScene = "";
            bool result = false;

            foreach (var scene in m_scenes)
            {
                if (scene.IsActive())
                {
                    result = true;

                    //update active scenes
                    scene.Update();
                    currentScene += scene.ID.ToString() + " ";
                    startTime = scene.StartTime;

                    //check if go to scene ending can be used
                    if (scene.GotoScenePtr >= 0)
                    {
                        // A jump fires on each Update in which a scene with a target is active:
                        // the clock moves to the target's start and every scene is reset, while
                        // the loop still visits the remaining scenes.
                        PseudoGameTime.Change(m_scenes[scene.GotoScenePtr].StartTime);
                        m_scenePointer = scene.GotoScenePtr;

                        foreach (var s in m_scenes)
                        {
                            s.ResetScene();
                        }

                        // The pointer is zero-based, so the message shows one more than the index.
                        Debug.Out("** Scene Change to " + (m_scenePointer + 1).ToString());

                        if (m_scenePointer < m_scenes.Count)
                        {
                            Debug.Out(m_scenes[m_scenePointer].DebugMessage);
                        }
                    }
                }
            }

            Debug.CurrentScene = currentScene;
            // With several active scenes this ends as the start time of the last one in list
            // order.
            Debug.SceneTime = startTime;

            // False means no scene was active on this call.
            return result;
        }

        public void Draw()
        {
            m_graphics.PreDraw();

            foreach (var scene in m_scenes)
            {
                // Flipped for every scene, active or not, so with an odd scene count the buffer
                // each frame starts on alternates between frames.
                m_graphics.UpdateRenderTarget();

                if (scene.IsActive())
                {
                    scene.Draw();
                }
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            foreach (var se in m_scenes)
            {
                se.Dispose();
            }
        }

        #endregion
    }
}
