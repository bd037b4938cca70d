/*
 * Integer-point helpers. VectorCross classifies how two segments meet and writes their crossing
 * point. TriangleScquare returns a doubled triangle area. GetProbabiliyOutcome turns a percentage
 * into a random yes or no.
 */
using com.zenmetor.shared;

public class DRADARIA_Math
{
    //---------------------------------------------------------------------------------------------------
    static public CrossType VectorCross(CPoint p11, CPoint p12, CPoint p21, CPoint p22, ref CPoint cross)
    {
        // t1 is the cross product of the two direction vectors. Zero means the lines are parallel,
        // and zero together with t2 and t3 means they lie on one line.
        double t1 = (p12.y - p11.y)*(p21.x - p22.x) - (p21.y - p22.y)*(p12.x - p11.x);
        double t2 = (p12.y - p11.y)*(p21.x - p11.x) - (p21.y - p11.y)*(p12.x - p11.x);
        double t3 = (p21.y - p11.y)*(p21.x - p22.x) - (p21.y - p22.y)*(p21.x - p11.x);

        if (t1 == 0 && t2 == 0 && t3 == 0)
            return CrossType.ctSameLine;
        else if (t1 == 0)
            return CrossType.ctParallel;

        // t4 is the position along p21→p22 and t5 along p11→p12, each running from 0 to 1. For
        // example, (0,0)-(2,0) against (1,-1)-(1,3) gives t1=8, t4=0.25, t5=0.5 and cross (1,0).
        double t4 = t2/t1;
        double t5 = t3/t1;

        // The point is written before the bounds test, so out-of-range results set it too,
        // truncated to int.
        cross.x = (int) (p11.x + (p12.x - p11.x)*t5);
        cross.y = (int) (p11.y + (p12.y - p11.y)*t5);

        if (0 <= t4 && t4 <= 1 && 0 <= t5 && t5 <= 1)
        {
            if (t4 == 0 || t4 == 1 || t5 == 0 || t5 == 1)
                return CrossType.ctOnBounds;
            else
                return CrossType.ctInBounds;
        }

        return CrossType.ctOutBounds;
    }

    static public int TriangleScquare(CPoint p1, CPoint p2, CPoint p3)
    {
        // This is the absolute shoelace determinant, which is twice the area: (0,0),(2,0),(0,2)
        // gives 4.
        return CMath.Abs(p2.x*p3.y - p3.x*p2.y - p1.x*p3.y + p3.x*p1.y + p1.x*p2.y - p2.x*p1.y);
    }

    static public bool GetProbabiliyOutcome( int probability )
    {
        if (!GlobalFunctions.CHECK(((probability >= 0) && (probability <= 100)), "Probability have to be in range of [0..100]"))
            probability = MathLib.Clamp(probability, 0, 100);
        int rand = CRandGen.GetInstance().GetRandRange(0, (long)100);

        // A probability of 0 never succeeds, even when rand is 0.
        if(probability > 0 && rand <= probability) // ( 42.9 < 43.0 )
            return true;

        return false;
    }
};
