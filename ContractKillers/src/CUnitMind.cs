/// <summary>
/// Holds a unit's executors as a stack, with the parent below its child. Events go to every
/// executor in order from the bottom up.
/// </summary>
public class CUnitMind
{
    // CONSTRUCTORS
    // INPUT:
    // CPathCalculator pPathCalc        - the path calculator object
    // RESULT:
    public CUnitMind(CPathCalculator pPathCalc)
    {
        m_pUnit = null;
        m_pPathCalc = pPathCalc;
        m_TranquilizedHPSpeed = 0;
        m_TranquilizedHP = 0.0f;

        // Reserves room for 10 executors up front. This is only capacity, not a limit.
        m_executorStack.EnsureCapacity(10);
    }

    public void Dispose()
    {
        DGHelper.SAFE_DELETE_VECTOR(ref m_executorStack);
    }     

    // INPUT:
    // RESULT:
    // CUnit* pUnit                    - pointer to the object of class CUnit    
    public CUnit GetUnit()
    {
        return m_pUnit;
    }
    
    // INPUT:
    // CUnit* pUnit                    - pointer to the object of class CUnit
    // RESULT:
    public void Init(CUnit pUnit)
    {
        GlobalFunctions.ASSERT(pUnit != null, "Pointer to the Unit must be non zero");
        m_pUnit = pUnit;
    }

    // INPUT:
    // int timeMS        - milliseconds that elapsed from last tick 
    // RESULT:
    public void Tick(int timeMS)
    {
        // Tranquilizer damage builds up at speed HP per second. For example, 20 HP/s over 500 ms
        // adds 10. Once the total reaches the unit's current HP, every executor is notified a
        // single time and the build-up stops.
        if (m_TranquilizedHPSpeed > 0)
        {
            m_TranquilizedHP += m_TranquilizedHPSpeed * timeMS * 0.001f;
            if (m_TranquilizedHP >= m_pUnit.GetHP())
            {
                m_TranquilizedHPSpeed = 0;
                for (int i = 0; i < m_executorStack.Size(); i++)
                {
                    IExecutor executor = m_executorStack.ElementAt(i);
                    if (GlobalFunctions.CHECK(executor != null, "Invalid pointer"))
                    {
                        executor.OnTranquillize();
                    }
                }    
            }
        }

        // The loop re-reads Size each pass, so executors added during a tick also get ticked in
        // that same pass.
        for (int i = 0; i < m_executorStack.Size(); i++)
        {
            IExecutor executor = m_executorStack.ElementAt(i);
            if (GlobalFunctions.CHECK(executor != null, "Invalid pointer"))
            {
                executor.Tick(timeMS);
            }
        }
    }

    // INPUT:
    // IExecutor* pExecutor        - pointer to the executor (executor is kind of the state machine)
    // RESULT:
    public void AddExecutor(IExecutor pExecutor)
    {
        m_executorStack.AddElement(pExecutor);
    }

    // INPUT:
    // RESULT:
    // CPathCalculator* pPathCalc    -  pointer to the object that holds API for path calculation
    public CPathCalculator GetPathCalculator()
    {
        return m_pPathCalc;
    }

    public void OnAnimationComplete()
    {
        for (int i = 0; i < m_executorStack.Size(); i++)
        {
            IExecutor executor = m_executorStack.ElementAt(i);
            if (GlobalFunctions.CHECK(executor != null, "Invalid pointer"))
            {
                executor.OnAnimationComplete();
            }
        }
    }

    public void OnPathComplete()
    {
        for (int i = 0; i < m_executorStack.Size(); i++)
        {
            IExecutor executor = m_executorStack.ElementAt(i);
            if (GlobalFunctions.CHECK(executor != null, "Invalid pointer"))
            {
                executor.OnPathComplete();
            }
        }
    }

    public void OnReceiveDamage()
    {
        for (int i = 0; i < m_executorStack.Size(); i++)
        {
            IExecutor executor = m_executorStack.ElementAt(i);
            if (GlobalFunctions.CHECK(executor != null, "Invalid pointer"))
            {
                executor.OnReceiveDamage();
            }
        }        
    }

    // INPUT:
    // int tranquilizingHPSpeed        - hp/sec    (positive value)
    // RESULT:
    public void OnTranquillize(int tranquilizingHPSpeed)
    {
        // Speeds from repeated hits add together. A negative value can lower the speed, but never
        // below zero.
        m_TranquilizedHPSpeed += tranquilizingHPSpeed;

        m_TranquilizedHPSpeed = m_TranquilizedHPSpeed < 0 ? 0 : m_TranquilizedHPSpeed;
    }

    public void OnDeath(vec3 deathPos)
    {
        for (int i = 0; i < m_executorStack.Size(); i++)
        {
            IExecutor executor = m_executorStack.ElementAt(i);
            if (GlobalFunctions.CHECK(executor != null, "Invalid pointer"))
            {
                executor.OnDeath(ref deathPos);
            }
        }
    }

    /// <summary>
    /// Cancels and disposes every executor, then empties the stack.
    /// </summary>
    public void CancelAllExecutors()
    {
        for (int i = 0; i < m_executorStack.Size(); i++)
        {
            IExecutor executor = m_executorStack.ElementAt(i);
            if (GlobalFunctions.CHECK(executor != null, "Invalid pointer"))
            {
                executor.OnCancel();
                executor.Dispose();
                executor = null;
            }
        }

        m_executorStack.SetSize(0);
    }

    // INPUT:
    // IExecutor* pExecutor            - pointer to the executor that has finished its work
    // EExecutosResult result        - executor's result (success or failure)
    // RESULT:
    public void FinishExecutor(IExecutor pExecutor, EExecutosResult result)
    {
        GlobalFunctions.ASSERT(result >= EExecutosResult.EXECUTOR_RESULT_OK && result < EExecutosResult.EXECUTOR_RESULT_COUNT, "Incorrect result");

        int nStackSize = m_executorStack.Size();
        GlobalFunctions.ASSERT((nStackSize > 0), "Inconsistent behaviour. Executor stack is empty");

        int index = FindExecutorsIndex(pExecutor);
        if (!GlobalFunctions.CHECK(index >= 0, "Executor wasn't found"))
        {
            return;
        }

        if (!GlobalFunctions.CHECK(index == nStackSize - 1, "Inconsist behaviout. Deleting executor has to be at the end of stacl"))
        {
            return;
        }

        pExecutor.Dispose();
        pExecutor = null;

        // set the stack size. As soon as current executor was finished we don't need it anymore
        m_executorStack.SetSize(nStackSize - 1);

        // inform parent executor to inform it that child was finished
        int indexParent = index - 1;
        if (indexParent >= 0)
        {
            m_executorStack.ElementAt(indexParent).OnChildFinished(result);
        }
    }

    // INPUT:
    // IExecutor* pParentExecutor    - pointer to the executor  whose children should be canceled
    // RESULT:
    public void CancelChildrenExecutors(IExecutor pParentExecutor)
    {
        int nStackSize = m_executorStack.Size();
        GlobalFunctions.ASSERT((nStackSize > 0), "Inconsistent behaviour. Executor stack is empty");

        int index = FindExecutorsIndex(pParentExecutor);
        if (!GlobalFunctions.CHECK(index >= 0, "Executor wasn't found"))
        {
            return;
        }

        for (int i = index + 1; i < nStackSize; i++)
        {
            IExecutor pExecutor = m_executorStack.ElementAt(i);
            if (GlobalFunctions.CHECK(pExecutor != null, "Invalid pointer to IExecutor"))
            {
                pExecutor.OnCancel();
                pExecutor.Dispose();
                pExecutor = null;
            }
        }

        // set the stack size. As soon as current executor was finished we don't need it anymore
        m_executorStack.SetSize(index + 1);
    }

    // INPUT:
    // string& pName            - pointer to the executor name
    // RESULT:
    // bool            - result (true - executor exists, false - executor doesn't exist)
    public bool HasExecutor(ref string pName)
    {
        // Matching is by name with an ordinal, case-sensitive comparison.
        if (!GlobalFunctions.CHECK(pName != null, "Invalid executor name"))
        {
            return false;
        }

        for (int i = 0; i < m_executorStack.Size(); i++)
        {
            IExecutor pExecutor = m_executorStack[i];
            if (GlobalFunctions.CHECK(pExecutor != null, "Invalid pointer to IExecutor"))
            {
                if (string.Compare(pName, pExecutor.GetName()) == 0)
                {
                    return true;
                }
            }
        }

        return false;
    }

    // INPUT:
    // IExecutor* pExecutor        - pointer to the IExecutor object
    // RESULT:
    // int            - index (if the object was not found present index = -1)
    private int FindExecutorsIndex(IExecutor pExecutor)
    {
        int index = -1;
        if (!GlobalFunctions.CHECK(pExecutor != null, "Executor's pointer is invalid"))
        {
            return index;
        }

        int nStackSize = m_executorStack.Size();

        for (int i = 0; i < nStackSize; i++)
        {
            // Matching is by reference, so an equal but separate executor does not match.
            if ((object)pExecutor == (object)m_executorStack.ElementAt(i)) 
            {
                return i;
            }
        }

        GlobalFunctions.ASSERT(false, "Stack doesn't have this executor");
        return index;
    }

    private CUnit m_pUnit;
    private com.zenmetor.shared.CVector<IExecutor> m_executorStack = new com.zenmetor.shared.CVector<IExecutor>();
    private CPathCalculator m_pPathCalc;

    private int m_TranquilizedHPSpeed;
    private float m_TranquilizedHP;
}
