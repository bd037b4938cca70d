/*
 * Binds a keyframe sequence to one animatable property, chosen by an integer code from ALPHA to
 * VISIBILITY, and optionally to a controller that supplies timing. The public constructor uses
 * GetComponentMask to check that the sequence's component count suits the property. Without a
 * controller the track reports time 0 and is never active. ComputeTimeToNextKey samples the
 * sequence into a caller's buffer and converts the returned time using the controller's speed.
 * Content loading, copying, reference visiting and text output all work on the same three fields.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Support;

namespace com.zenmetor.m3g
{
    public class AnimationTrack : Object3D
    {
        /// <summary>
        /// Property codes run without gaps from 256 to 276, so code minus ALPHA indexes the names
        /// table, and the constructor's range check needs only two comparisons.
        /// </summary>
        public const int ALPHA = 256,
                         AMBIENT_COLOR = 257,
                         COLOR = 258,
                         CROP = 259,
                         DENSITY = 260,
                         DIFFUSE_COLOR = 261,
                         EMISSIVE_COLOR = 262,
                         FAR_DISTANCE = 263,
                         FIELD_OF_VIEW = 264,
                         INTENSITY = 265,
                         MORPH_WEIGHTS = 266,
                         NEAR_DISTANCE = 267,
                         ORIENTATION = 268,
                         PICKABILITY = 269,
                         SCALE = 270,
                         SHININESS = 271,
                         SPECULAR_COLOR = 272,
                         SPOT_ANGLE = 273,
                         SPOT_EXPONENT = 274,
                         TRANSLATION = 275,
                         VISIBILITY = 276;

        /// <summary>
        /// Marked as shared, so content loading keeps a reference rather than a separate sequence;
        /// the copy constructor shares it the same way.
        /// </summary>
        [ContentSerializer(ElementName = "KeyframeSequence", SharedResource = true)]
        internal KeyframeSequence Sequence;

        [ContentSerializer(ElementName = "AnimationController", SharedResource = true, Optional = true)]
        internal AnimationController Controller;

        [ContentSerializer(ElementName = "PropertyID")]
        internal int PropertyId;

        /// <summary>
        /// Reads in the order the data was written: base data, the two shared references, then the
        /// property code. Shared references arrive through callbacks that the XNA reader may run
        /// after this method returns, so Sequence and Controller can still be null right after it.
        /// </summary>
        internal override void ReadContent(ContentReader reader)
        {
            base.ReadContent(reader);
            reader.ReadSharedResource<KeyframeSequence>((v) => AssignSequence(v));
            reader.ReadSharedResource<AnimationController>((v) => AssignController(v));
            PropertyId = reader.ReadInt32();
        }

        /// <summary>
        /// Used by content loading; PropertyId defaults to ALPHA until ReadContent sets the stored
        /// code.
        /// </summary>
        internal AnimationTrack()
        {
            Sequence = null;
            Controller = null;
            PropertyId = ALPHA;
        }

        /// <summary>
        /// Copies references only, so the copy and the original share the same sequence and
        /// controller.
        /// </summary>
        internal AnimationTrack(AnimationTrack other)
            : base(other)
        {
            Sequence = other.Sequence;
            Controller = other.Controller;
            PropertyId = other.PropertyId;
        }

        /// <summary>
        /// Rejects a null sequence and any code outside 256..276, then checks the component count.
        /// Example: SCALE has mask 10 (bits 1 and 3). A 1-component sequence gives 1 &lt;&lt; 1 =
        /// 2, and 2 &amp; 10 = 2, so it is accepted. A 2-component sequence gives 4 &amp; 10 = 0
        /// and throws ArgumentException.
        /// </summary>
        public AnimationTrack(KeyframeSequence sequence, int property)
        {
            if (sequence == null)
                throw new ArgumentNullException("sequence");
            if (property < ALPHA || property > VISIBILITY)
                throw new ArgumentOutOfRangeException("property");

            Sequence = sequence;
            PropertyId = property;

            Controller = null;

            int componentMask = GetComponentMask(PropertyId);

            // A mask of -1 (MORPH_WEIGHTS) skips the check, so that property accepts any component
            // count.
            if (componentMask != -1 && ((1 << Sequence.getComponentCount()) & componentMask) == 0)
                throw new ArgumentException("property");
        }

        public void setController(AnimationController controller)
        {
            Controller = controller;
        }

        public AnimationController getController()
        {
            return Controller;
        }

        public KeyframeSequence getKeyframeSequence()
        {
            return Sequence;
        }

        public int getTargetProperty()
        {
            return PropertyId;
        }

        /// <summary>
        /// Returns the controller's position at worldTime, or 0 when no controller is attached.
        /// </summary>
        public float getTime(int worldTime)
        {
            if (Controller != null)
            {
                return Controller.getPosition(worldTime);
            }

            return 0f;
        }

        /// <summary>
        /// Bit n of the result is set when an n-component sequence is allowed: 2 means 1 component,
        /// 8 means 3, 16 means 4, 20 means 2 or 4, 10 means 1 or 3, and -1 means any count. Codes
        /// outside the table give 0, which matches no count, but the public constructor rejects
        /// those codes before calling this.
        /// </summary>
        internal static int GetComponentMask(int property)
        {
            int num = property;
            switch (num)
            {
                case ALPHA:
                case DENSITY:
                case FAR_DISTANCE:
                case FIELD_OF_VIEW:
                case INTENSITY:
                case NEAR_DISTANCE:
                case PICKABILITY:
                case SHININESS:
                case SPOT_ANGLE:
                case SPOT_EXPONENT:
                case VISIBILITY:
                    return 2;
                case AMBIENT_COLOR:
                case COLOR:
                case DIFFUSE_COLOR:
                case EMISSIVE_COLOR:
                case SPECULAR_COLOR:
                case TRANSLATION:
                    return 8;
                case ORIENTATION:
                    return 16;
                case CROP:
                    return 20;
                case SCALE:
                    return 10;
                case MORPH_WEIGHTS:
                    return -1;
            }

            return 0;
        }

        internal float GetControllerWeight()
        {
            if (Controller != null)
            {
                return Controller.getWeight();
            }

            return 0f;
        }

        /// <summary>
        /// False when no controller is attached, so a track without a controller stays inactive.
        /// </summary>
        internal bool IsActiveAt(int worldTime)
        {
            return Controller != null && Controller.IsActiveAt(worldTime);
        }

        /// <summary>
        /// Controller is dereferenced without a null check, so it must be set before this is
        /// called. When the controller is active, the sequence writes sampled values into values
        /// and returns a time in sequence units. float.MaxValue maps to int.MaxValue. Any other
        /// time is divided by the speed and truncated, so 100 at speed 2 gives 50. An inactive
        /// controller also yields int.MaxValue.
        /// </summary>
        internal int ComputeTimeToNextKey(int worldTime, float[] values, float parameter)
        {
            if (Controller.IsActiveAt(worldTime))
            {
                float result = Sequence.SampleAnimation(worldTime, this, values, parameter);
                if (result == float.MaxValue)
                {
                    return int.MaxValue;
                }

                float speed = Controller.getSpeed();
                if (speed != 1f)
                {
                    result /= speed;
                }

                return (int)result;
            }

            return int.MaxValue;
        }

        /// <summary>
        /// Values applied to the track object itself are ignored.
        /// </summary>
        internal override void ApplyTrackValues(int property, float[] values) { }

        internal override Object3D CreateCopy()
        {
            return new AnimationTrack(this);
        }

        /// <summary>
        /// Advances the base object, then the sequence, then the controller when one is attached;
        /// Sequence must be set or this throws.
        /// </summary>
        internal override void AdvanceTracks()
        {
            base.AdvanceTracks();
            Sequence.AdvanceTracks();

            if (Controller != null)
            {
                Controller.AdvanceTracks();
            }
        }

        #region toString

        /// <summary>
        /// Property codes map to names by offset: 256 gives index 0 (ALPHA) and 276 gives index 20
        /// (VISIBILITY).
        /// </summary>
        internal override void AppendFields(StringBuilder builder)
        {
            builder.Append("KeyframeSequence:");
            Object3D.AppendObjectHeader(builder, Sequence);
            builder.Append(" AnimationController:");
            Object3D.AppendObjectHeader(builder, Controller);
            builder.Append(" PropertyID:");
            builder.Append(names[PropertyId - ALPHA]);
            builder.Append(' ');
            base.AppendFields(builder);
        }

        #endregion

        /// <summary>
        /// The &amp;&amp; chain stops at the first false result from the visitor, so once a call
        /// returns false, the later references (the controller, then the base references) are not
        /// visited.
        /// </summary>
        internal override bool VisitReferences(Object3D.IObject3DVisitor visitor)
        {
            return (visitor.Visit(Sequence) && visitor.Visit(Controller)) && base.VisitReferences(visitor);
        }

        #region Setter

        private void AssignSequence(KeyframeSequence sequence)
        {
            Sequence = sequence;
        }

        private void AssignController(AnimationController controller)
        {
            Controller = controller;
        }

        #endregion

        /// <summary>
        /// The order must match the constants from ALPHA to VISIBILITY, because AppendFields
        /// indexes this table by code minus ALPHA.
        /// </summary>
        private static string[] names = new string[]
        { 
            "ALPHA", "AMBIENT_COLOR", "COLOR", "CROP", "DENSITY", "DIFFUSE_COLOR", "EMISSIVE_COLOR",
            "FAR_DISTANCE", "FIELD_OF_VIEW", "INTENSITY", "MORPH_WEIGHTS", "NEAR_DISTANCE", "ORIENTATION",
            "PICKABILITY", "SCALE", "SHININESS", "SPECULAR_COLOR", "SPOT_ANGLE", "SPOT_EXPONENT", 
            "TRANSLATION", "VISIBILITY" 
        };

    }
}
