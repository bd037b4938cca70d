/*
 * Holds the 3D engine behind a lazily created singleton. Initialize hands the graphics device and
 * content manager to the engine, and afterwards the class loads M3G files into Object3D roots and
 * can unload content or destroy the engine. It also fits a camera's aspect ratio into the current
 * render target as a centred rectangle. GenerateUserID hashes strings into non-negative 30-bit
 * ids.
 */
using System;
using System.Collections.Generic;
using com.zenmetor.m3g;
using com.zenmetor.m3g.impl.engine;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using com.zenmetor.shared;

namespace com.zenmetor.swerve
{
    public class CSwerve
    {
        public CSwerveGraphics3D m_swerveGraphics3D;

        Dictionary<string, Object3D> objectCache = new Dictionary<string, Object3D>();

        ContentManager m_contentManager;

        static CSwerve g_instance;
        public static CSwerve GetInstance()
        {
            if (g_instance == null)
            {
                g_instance = new CSwerve();
            }
            return g_instance;
        }

        public bool Initialize(GraphicsDevice graphicsDevice, ContentManager contentManager)
        {
            bool success = false;
            // Any exception from engine setup is swallowed and surfaces only as a false result,
            // leaving m_swerveGraphics3D unset.
            try
            {
                m_contentManager = contentManager;
                Engine.Initialize(graphicsDevice, contentManager);
                m_swerveGraphics3D = new CSwerveGraphics3D();
                success = true;
            }
            catch (Exception e)
            {
                string message = e.Message;
                string trace = e.StackTrace;
                string str = e.ToString();
                long freemem = GC.GetTotalMemory(true) / 1000;
            }
            return success;
        }

        public void Destroy()
        {
            Engine.Destroy();
        }

        public void Unload()
        {
            // Unloads everything loaded through the manager given to Initialize, then forces a
            // collection. Calling it before Initialize throws, since the field is still null.
            m_contentManager.Unload();
            GC.Collect();
        }

        private CRectangle InitBackBufferWithCamera(Camera camera)
        {
            return InitBackBufferWithCamera(camera, false);
        }

        private CRectangle InitBackBufferWithCamera(Camera camera, bool fillScreen)
        {
            uint width, height;
            ICRenderSurface targetSurface = ICGraphics.GetInstance().GetTargetSurface();
            targetSurface.GetWidthAndHeight(out width, out height);

            int xOffset, yOffset;
            xOffset = yOffset = 0;
            int scissorWidth = (int)width;
            int scissorHeight = (int)height;

            float[] table = new float[(int)swvProjectionType.SWV_CP_COUNT];
            int projectionType = camera.getProjection(table);
            // Generic projections keep the whole target as the rectangle; other projections are
            // fitted to the camera's aspect ratio.
            if (projectionType != Camera.GENERIC)
            {
                // Take an 800x480 target (aspect 1.67) and camera aspect 1.33. Without fillScreen,
                // the else branch gives width 640 and xOffset 80, so (80,0,640,480). With
                // fillScreen, the XOR flips to height 600 and yOffset -60, overflowing vertically.
                float screenAspect = ((float)width) / ((float)height);
                
                // check if we want a fill screen mode or leave as is
                // fill screen mode = fill then entire screen regardless, so check where do we want to fill
                if ((screenAspect < table[(int)swvProjectionType.SWV_CP_ASPECT]) ^ fillScreen)
                {
                    scissorHeight = (int)(scissorWidth / table[(int)swvProjectionType.SWV_CP_ASPECT]);
                    yOffset = ((int)height - scissorHeight) / 2;
                }
                else
                {
                    scissorWidth = (int)(scissorHeight * table[(int)swvProjectionType.SWV_CP_ASPECT]);
                    xOffset = ((int)width - scissorWidth) / 2;
                }
            }
            return new CRectangle(xOffset, yOffset, scissorWidth, scissorHeight);
        }

        public Object3D LoadM3GFile_fromRESID(string resID)
        {
            string fileName = null;
            switch (resID)
            {
                // NO_MODEL is the one id that yields null without attempting a load.
                case "NO_MODEL":
                    fileName = "no_model";
                    return null;
                default:
                    fileName = resID;
                    break;
            }
            return LoadM3GFile(fileName);
        }

        public Object3D LoadM3GFile(string fileName)
        {
            // remove the m3g file extension if it exists
            if (fileName.EndsWith(".m3g"))
                fileName = fileName.Remove(fileName.Length - 4);

            Object3D[] m3gObjects = null;

            // try load the file, if it fails, return null
            try
            {
                // Any load failure comes back as null; on success, only the first loaded object is
                // returned.
                m3gObjects = Loader.load(fileName);
            }
            catch (Exception e)
            {
                string message = e.Message;
                string trace = e.StackTrace;
                string str = e.ToString();
                return null;
            }

            return m3gObjects[0];
        }

        //---------------------------------------------------------------------------------------------------
        public static int GenerateUserID(string s)
        {
            // Walks the string from last to first character, keeping only the low 8 bits of each.
            // The long result is cast to int, which keeps its low 32 bits.
            int hash = 0;
            int len = s.Length;

            if (len > 0)
            {
                for (int i = (len - 1); i >= 0; i--)
                    hash = (int)(hash*1664525L + 1013904223L + (s[i]&0xFF));

                // Abs and then the mask leave a value in 0..0x3fffffff, and an empty string gives
                // 0. For example, "A" (65) gives 1013904223 + 65 = 1013904288, which is already
                // under the mask.
                hash = CMath.Abs(hash);
                hash &= 0x3fffffff;
            }
            return hash;
        }
    }
}
