/// <summary>
/// Buff that seals the goddess for its duration by adding the SealGoddess player condition to the
/// diver manager and removing it when the buff ends. If a goddess is on the field when the buff is
/// set, the goddess sequence is paused until the seal effect's callback clears the goddess state
/// and rebuilds the field's background mesh and bottom index. It stores nothing beyond the base
/// suspend data, and Resume reruns SetBuff while turns remain.
/// </summary>
public class SealGoddess : FieldBuff
{
	private const string PaneName = "SealGoddess";

    public override SuspendData Suspend()
    {
        SuspendData data = base.Suspend();

        return data;
    }


    public override void Resume(SuspendData data)
    {
        base.Resume(data);

		// Because Resume reruns SetBuff, an existing goddess is sealed again and its effect
		// replays when a game is resumed.
		if (data.remainTurn > 0) {
            this.SetBuff();
        }
    }

    protected override void RemoveBuff()
    {
        remainTurn = 0;
		FieldBuffPanePartsBase buffPane = GetBuffPane();

		SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.RemovePlayerCondition(DiverManager.PlayerCondition.SealGoddess);
		SingletonMonoBehaviour<FieldBuffPane>.Instance.SetPaneActive(buffPane, false);
    }

    protected override void SetBuff()
    {
		if (SingletonMonoBehaviour<GameFieldGoddessManager>.Instance.IsGoddessExist()) {
			// 封印演出が終わるまでストップさせる
			SingletonMonoBehaviour<GameFieldGoddessManager>.Instance.isSequenceStop = true;
			// isSequenceStop, set just above, stays true until this callback runs; only then are
			// the goddess turn count and presence flag reset and the field's mesh and bottom index
			// rebuilt.
			SingletonMonoBehaviour<GameFieldGoddessManager>.Instance.SealGoddess(() => {
				SingletonMonoBehaviour<GameFieldGoddessManager>.Instance.isSequenceStop = false;
                SingletonMonoBehaviour<GameFieldGoddessManager>.Instance.lastTurn = 0;
                SingletonMonoBehaviour<GameFieldGoddessManager>.Instance.goddessExist = false;
                SingletonMonoBehaviour<GameFieldObject>.Instance.CreateBgMesh();
                SingletonMonoBehaviour<GameFieldObject>.Instance.SetDefailtValidBottomIndex();
			});
		}
		
		// The condition is added whether or not a goddess exists, so it is in place for the whole
		// buff.
		SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.AddPlayerCondition(DiverManager.PlayerCondition.SealGoddess);
		
		FieldBuffPanePartsBase buffPane = GetBuffPane();
		SingletonMonoBehaviour<FieldBuffPane>.Instance.SetPaneActive(buffPane, true);
		buffPane.SetTurn(remainTurn, setTurn);
    }
	
    public override void TurnCount()
    {
        base.TurnCount();
		
		FieldBuffPanePartsBase fbpp = GetBuffPane();
		fbpp.SetTurn(remainTurn, setTurn);
    }
	
	public override FieldBuffPanePartsBase GetBuffPane()
	{
		return SingletonMonoBehaviour<FieldBuffPane>.Instance.GetBuffPane(PaneName);
	}

    
    public override string GetPopupMessage()
    {
		return string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("game", "popup_seal_goddess"), RemainTurn);
	}
	
}
