/*
 * Builds a tilemap floor one step at a time: first a main corridor walk from the origin to an end
 * tile, then side branches that each start from a cell recorded on the main walk and end in an
 * item tile. All walk state lives as named tokens in the Temp busket. Start fills it, and MainWalk
 * and SubWalk read it and write it back on each step. FixedUpdate runs one step every Delay + 1
 * fixed updates while mode moves from Main to Sub to Done, and RegenerateFloor clears the map and
 * reruns Start.
 */
using System;
using UnityEngine;
using UnityEngine.Tilemaps;

public class LevelGenStepSys : MonoBehaviour
{
    public enum Mode
    {
        Main,
        Sub,
        Done
    }


    [Header("Interate speed")]
    [Range(0, 50)]
    public int Delay;
    /// <summary>
    /// Fixed updates still to skip before the next walk step.
    /// </summary>
    int CurrDelay;

    [Header("Main Parameter")]
    [Range(1, 500)]
    public int MainRange;
    public int EventFq;
    [Range(0, 500)]
    public int SubFq;
    [Range(2, 498)]
    public int SubRange_Min;
    [Range(2, 500)]
    public int SubRange_Max;

    [Header("Tilemap")]
    public Tilemap tm;

    [Header("Tiles rescoure")]
    public Tile MainTile;
    public Tile SubTile;
    public Tile TempTile;
    public Tile StartTile;
    public Tile EndTile;
    public Tile ItemTile;

    [Header("Status")]
    public Mode mode;

    DataSys.Busket Temp;
    /// <summary>
    /// Holds the first direction drawn by the banning RandomDir. It is never reset, so it applies
    /// for the life of this component.
    /// </summary>
    int Ban;

    void Start()
    {
        Temp = new DataSys.Busket(9);

        Vector3Int startPos = new Vector3Int(0, 0); //시작 위치
        DataSys.VarToken token = new DataSys.VarToken("V3I", startPos, "LP", false, 0, 0, DataSys.Token.TokenType.Item, "NON");
        Temp.Add(token);
        tm.SetTile(startPos, StartTile);

        Vector3Int[] startSubArray = new Vector3Int[SubFq]; //서브 시작 지점들
        token = new DataSys.VarToken("V3IA", startSubArray, "StartSubArray", false, 0, 0, DataSys.Token.TokenType.Item, "NON");
        Temp.Add(token);

        // During the main walk this counts down the sub starts still to record; SubWalk later
        // reuses it as the index of the current branch.
        int subCount = SubFq;
        token = new DataSys.VarToken("int", subCount, "SubCount", false, 0, 0, DataSys.Token.TokenType.Item, "NON");
        Temp.Add(token);

        // Splits the main range into SubFq + 2 gaps; MainRange 100 with SubFq 3 gives 100 / 5 =
        // 20, and CurrItv is then drawn from 2 to 20.
        int intervalMax = MainRange / (SubFq + 2); //서브 경로 간격 최대값
        token = new DataSys.VarToken("int", intervalMax, "intervalMax", false, 0, 0, DataSys.Token.TokenType.Item, "NON");
        Temp.Add(token);
        Debug.Log(intervalMax);

        // Random.Range with ints excludes its upper bound, hence the + 1.
        int currItv = UnityEngine.Random.Range(2, intervalMax + 1);
        token = new DataSys.VarToken("int", currItv, "CurrItv", false, 0, 0, DataSys.Token.TokenType.Item, "NON");
        Temp.Add(token);

        int i = 0;
        token = new DataSys.VarToken("int", i, "i", false, 0, 0, DataSys.Token.TokenType.Item, "NON");
        Temp.Add(token);

        // Set to "t" once a walk's last step has placed its end or item tile, so the completion
        // check knows whether it still has to place one.
        string chk = "f";
        token = new DataSys.VarToken("string", chk, "chk", false, 0, 0, DataSys.Token.TokenType.Item, "NON");
        Temp.Add(token);
    }

    /// <summary>
    /// Clears the floor and sets up the walk again, so the next floor is built step by step like the
    /// first.
    /// </summary>
    public void RegenerateFloor()
    {
        tm.ClearAllTiles();
        mode = Mode.Main;
        // Start replaces Temp with a fresh busket, so no token from the previous floor survives,
        // SubGoal included.
        Start();
    }

    private void FixedUpdate() {
        // With Delay 3, a step runs and sets CurrDelay to 3, the next three calls count it down to
        // 0, and the fourth call runs the next step.
        if (CurrDelay > 0) { //딜레이 양수일 때 딜레이 1씩 감소시키고
            CurrDelay--;
            return;             //return으로 코드 아래줄 실행 차단
        }
        if(mode == Mode.Main) 
        {
            MainWalk();
        }
        else if(mode == Mode.Sub) 
        {
            SubWalk();
        }
        CurrDelay = Delay; //Delay만큼 딜레이 수정해주고
    }

    private void MainWalk() {
        DataSys.VarToken i = Temp.Find("i") as DataSys.VarToken;
        DataSys.VarToken lp = Temp.Find("LP") as DataSys.VarToken;

        // i counts attempted steps, not placed tiles, because it rises even when all 20 tries
        // fail; the walk can therefore end with fewer tiles than MainRange.
        if ((int)i.Value == MainRange) { //메인 경로 완료
            DataSys.VarToken chk = Temp.Find("chk") as DataSys.VarToken;
            if ((string)chk.Value == "f") { //끝 타일이 아직 없으면 배치
                // chk is still "f" when the final step failed or turned its cell into a sub start,
                // so the end tile goes on the last placed cell.
                tm.SetTile((Vector3Int)lp.Value, EndTile);
            }
            if (SubFq == 0) { //서브 경로가 없으면 완료
                mode = Mode.Done;
                return;
            }
            chk.Value = "f";
            Temp.TokenUpdate(Temp.Find("chk"), chk);
            i.Value = 0;
            Temp.TokenUpdate(Temp.Find("i"), i);

            DataSys.VarToken subCount = Temp.Find("SubCount") as DataSys.VarToken;
            subCount.Value = 0;
            Temp.TokenUpdate(Temp.Find("SubCount"), subCount);

            Vector3Int[] starts = (Vector3Int[])(Temp.Find("StartSubArray") as DataSys.VarToken).Value;
            lp.Value = starts[(int)subCount.Value]; //첫 서브 시작점으로 이동
            Temp.TokenUpdate(Temp.Find("LP"), lp);

            // SubGoal is added only here; later branches replace it with TokenUpdate.
            DataSys.VarToken subGoal = new DataSys.VarToken("int", UnityEngine.Random.Range(SubRange_Min, SubRange_Max + 1), "SubGoal", false, 0, 0, DataSys.Token.TokenType.Item, "NON");
            Temp.Add(subGoal);
            mode = Mode.Sub; //서브 모드로 변경
            return;
        }

        // The banning RandomDir never returns the direction opposite the first one it drew, so the
        // main corridor never steps that way.
        for (int tries = 0; tries < 20; tries++) { //최대 20번 시도
            Vector3Int pos = RandomDir((Vector3Int)lp.Value, true);

            if (tm.GetTile(pos) == null) {
                Vector3Int vect = pos - (Vector3Int)lp.Value;

                // The swapped offset is perpendicular to the step, so both side cells and the cell
                // ahead must be empty; this keeps the corridor one tile wide and stops it running
                // alongside itself.
                if (tm.GetTile(pos + new Vector3Int(vect.y, vect.x)) == null && tm.GetTile(pos - new Vector3Int(vect.y, vect.x)) == null && tm.GetTile(pos + vect) == null) {
                    DataSys.VarToken currItv = Temp.Find("CurrItv") as DataSys.VarToken;
                    DataSys.VarToken subCount = Temp.Find("SubCount") as DataSys.VarToken;
                    DataSys.VarToken intervalMax = Temp.Find("intervalMax") as DataSys.VarToken;

                    // CurrItv drops by one per main tile, and when it reaches 0 while starts
                    // remain, this cell becomes the next sub start. Since SubCount begins at
                    // SubFq, SubFq - SubCount fills index 0, then 1, and so on.
                    if ((int)currItv.Value == 0 && (int)subCount.Value != 0) { //서브 시작 지점 기록
                        DataSys.VarToken startSubArray = Temp.Find("StartSubArray") as DataSys.VarToken;
                        Vector3Int[] starts = (Vector3Int[])startSubArray.Value;
                        starts[SubFq - (int)subCount.Value] = pos;
                        startSubArray.Value = starts;
                        Temp.TokenUpdate(Temp.Find("StartSubArray"), startSubArray);
                        Debug.Log(SubFq - (int)subCount.Value);

                        tm.SetTile(pos, MainTile);
                        currItv.Value = UnityEngine.Random.Range(2, (int)intervalMax.Value + 1);
                        Temp.TokenUpdate(Temp.Find("CurrItv"), currItv);
                        subCount.Value = (int)subCount.Value - 1;
                        Temp.TokenUpdate(Temp.Find("SubCount"), subCount);
                    }
                    else {
                        if ((int)i.Value == MainRange - 1) { //마지막 칸은 끝 타일
                            tm.SetTile(pos, EndTile);
                            DataSys.VarToken chk = Temp.Find("chk") as DataSys.VarToken;
                            chk.Value = "t";
                            Temp.TokenUpdate(Temp.Find("chk"), chk);
                        }
                        else {
                            tm.SetTile(pos, MainTile);
                        }
                        currItv.Value = (int)currItv.Value - 1;
                        Temp.TokenUpdate(Temp.Find("CurrItv"), currItv);
                    }

                    Debug.Log(i.Value);
                    lp.Value = pos; //라스트 포지션 갱신
                    Temp.TokenUpdate(Temp.Find("LP"), lp);
                    break;
                }
            }
        }

        i.Value = (int)i.Value + 1;
        Temp.TokenUpdate(Temp.Find("i"), i);
    }

    private void SubWalk() {
        DataSys.VarToken i = Temp.Find("i") as DataSys.VarToken;
        DataSys.VarToken lp = Temp.Find("LP") as DataSys.VarToken;
        DataSys.VarToken subGoal = Temp.Find("SubGoal") as DataSys.VarToken;

        // The branch is finished, so its TempTile cells become SubTile and later branches can
        // cross them through Open.
        if ((int)i.Value == (int)subGoal.Value) { //서브 경로 완료
            CleanTTile();
            DataSys.VarToken chk = Temp.Find("chk") as DataSys.VarToken;
            if ((string)chk.Value == "f") { //아이템 타일이 아직 없으면 배치
                tm.SetTile((Vector3Int)lp.Value, ItemTile);
            }

            DataSys.VarToken subCount = Temp.Find("SubCount") as DataSys.VarToken;
            // SubCount now indexes the next branch; with SubFq 3, branches 0, 1 and 2 run, and
            // reaching 3 ends generation.
            subCount.Value = (int)subCount.Value + 1;
            Temp.TokenUpdate(Temp.Find("SubCount"), subCount);
            if (SubFq == (int)subCount.Value) { //모든 서브 경로 완료
                mode = Mode.Done;
                return;
            }

            chk.Value = "f";
            Temp.TokenUpdate(Temp.Find("chk"), chk);
            i.Value = 0;
            Temp.TokenUpdate(Temp.Find("i"), i);

            Vector3Int[] starts = (Vector3Int[])(Temp.Find("StartSubArray") as DataSys.VarToken).Value;
            lp.Value = starts[(int)subCount.Value]; //다음 서브 시작점으로 이동
            Temp.TokenUpdate(Temp.Find("LP"), lp);

            DataSys.VarToken nextGoal = new DataSys.VarToken("int", UnityEngine.Random.Range(SubRange_Min, SubRange_Max + 1), "SubGoal", false, 0, 0, DataSys.Token.TokenType.Item, "NON");
            Temp.TokenUpdate(Temp.Find("SubGoal"), nextGoal);
            Debug.Log(subCount.Value);
            return;
        }

        // Only empty, main and sub cells count as open, so a branch avoids start, end and item
        // tiles and also its own TempTile cells, which is why its tiles stay temporary until it
        // ends.
        bool Open(Vector3Int p) { //빈칸이거나 메인/서브 타일이면 통과
            TileBase tile = tm.GetTile(p);
            return tile == null || tile == MainTile || tile == SubTile;
        }

        for (int tries = 0; tries < 20; tries++) { //최대 20번 시도
            Vector3Int pos = RandomDir((Vector3Int)lp.Value);

            if (Open(pos)) {
                Debug.Log("b");
                Vector3Int vect = pos - (Vector3Int)lp.Value;

                // Uses the same one-tile-wide check as the main walk but tests against Open, so
                // branches may run beside or across existing corridors.
                if (Open(pos + new Vector3Int(vect.y, vect.x)) && Open(pos - new Vector3Int(vect.y, vect.x)) && Open(pos + vect)) {
                    Debug.Log("SubPlace");
                    if ((int)i.Value == (int)subGoal.Value - 1) { //마지막 칸은 아이템 타일
                        tm.SetTile(pos, ItemTile);
                        DataSys.VarToken chk = Temp.Find("chk") as DataSys.VarToken;
                        chk.Value = "t";
                        Temp.TokenUpdate(Temp.Find("chk"), chk);
                    }
                    else {
                        tm.SetTile(pos, TempTile); //최종 완성 여정에서 필요없는 부분
                    }
                    lp.Value = pos; //라스트 포지션 갱신
                    Temp.TokenUpdate(Temp.Find("LP"), lp);
                    break;
                }
            }
        }

        // Rises even when no try succeeds, so a branch can end before reaching SubGoal tiles; its
        // last placed cell then gets the item tile.
        i.Value = (int)i.Value + 1;
        Temp.TokenUpdate(Temp.Find("i"), i);
    }

    void CleanTTile() { //임시 타일을 서브 타일로 교체
        for (int x = tm.cellBounds.min.x; x < tm.cellBounds.max.x; x++) {
            for (int y = tm.cellBounds.min.y; y < tm.cellBounds.max.y; y++) {
                if (tm.GetTile(new Vector3Int(x, y)) == TempTile) {
                    tm.SetTile(new Vector3Int(x, y), SubTile);
                }
            }
        }
    }

    Vector3Int RandomDir(Vector3Int LP) {
        // Range(1, 5) yields 1 to 4 for up, left, right and down, so the opposite pairs are 1 with
        // 4 and 2 with 3.
        int ran = UnityEngine.Random.Range(1, 5); //1~4까지 값에 따라 다음에 이동할 위치 파악
        return LP + ran switch { //계산식으로 리턴
            1 => new Vector3Int(0, 1),
            2 => new Vector3Int(-1, 0),
            3 => new Vector3Int(1, 0),
            _ => new Vector3Int(0, -1),
        };
    }

    /// <summary>
    /// Draws again until the direction is not opposite Ban; with Ban 1 (up), a draw of 4 (down) is
    /// rejected and the loop repeats.
    /// </summary>
    Vector3Int RandomDir(Vector3Int LP, bool UseBan) {
        while (true) {
            int ran = UnityEngine.Random.Range(1, 5); //1~4까지 값에 따라 다음에 이동할 위치 파악
            if (Ban == 0) { //처음 나온 방향 기억
                Ban = ran;
            }
            switch (ran) { //처음 방향의 반대쪽은 금지
                case 1:
                    if (Ban != 4) return LP + new Vector3Int(0, 1);
                    break;
                case 2:
                    if (Ban != 3) return LP + new Vector3Int(-1, 0);
                    break;
                case 3:
                    if (Ban != 2) return LP + new Vector3Int(1, 0);
                    break;
                default:
                    if (Ban != 1) return LP + new Vector3Int(0, -1);
                    break;
            }
        }
    }
}
