/*
 * Reacts when an Attack-tagged trigger hits this follower. When Manager's stage number is above
 * zero, it hides and disables itself and spawns a catch figure at its x, marked as boss, facing
 * away from the player, tagged and given 1 HP. At stage zero it plays a dead animation, adds a
 * Dead component and spawns a hit effect. Either way it lowers the boss's follower count, and on
 * destruction it shortens the boss HP bar by a third.
 */
using UnityEngine;

public class WaitFollower : MonoBehaviour
{
    [SerializeField]
    private PoliceBossEscapee _boss;
    private Animator _animator;

    private Player _player;

    void Awake()
    {
        //アニメーション取得
        _animator = this.gameObject.GetComponent<Animator>();

        if (_boss == null)
        {
            // Looks the boss up by exact object name only when none was assigned in the inspector.
            _boss = GameObject.Find("Police_Boss_Escapee 1").GetComponent<PoliceBossEscapee>();
        }

        _player = GameObject.Find("Player").GetComponent<Player>();

    }

    //当たり判定
    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.CompareTag("Attack"))
        {
            //1ならミニゲームまで
            if (Manager.Instance.StageNumber > 0)
            {
                //ボタン選択まで行く場合
                //透明に
                this.gameObject.GetComponent<SpriteRenderer>().enabled = false;
                this.gameObject.GetComponent<BoxCollider2D>().enabled = false;
                GameObject obj = Instantiate(Resources.Load<GameObject>("Prefab/PoliceR_Catch"));
                CatchMan catchMan = obj.GetComponent<CatchMan>();
                catchMan.IsBoss = true;

                Vector3 objPos = this.transform.position;
                objPos.y = -2.23f;

                obj.transform.position = objPos;

                string obj_Direction;

                // Picks "right" when the figure stands at a greater x than the player and "left"
                // otherwise; equal x gives "left".
                if (objPos.x > _player.Position.x)
                {
                    obj_Direction = "right";
                }
                else
                {
                    obj_Direction = "left";
                }

                catchMan.SetDirection(obj_Direction);

                GameObject followerTag = Instantiate(Resources.Load<GameObject>("Prefab/FollowerTag"));

                // SetParent keeps the tag's world position but makes it move with the catch figure
                // from then on.
                followerTag.transform.SetParent(obj.transform);

                //捕獲したフォロワーに体力の概念を
                catchMan.SetHP(1);


            }
            else
            {
                //0ならボスだけ
                //消えるアニメーションをする
                _animator.SetTrigger("dead");

                //消えるやつをセットする
                Dead dead = this.gameObject.AddComponent<Dead>();
                dead.direction = 1;

                // ヒットエフェクトをだす 自殺で消えてもでる
                GameObject clone = Instantiate(CommonObjects.GetResource("HitEffect"));
                clone.transform.position = this.transform.position;

            }
            

            if (_boss != null)
            {
                _boss.followerGenerateCount--;
            }

        }

    }

    void OnDestroy()
    {
        if (BossHPBar.Instance != null)
        {
            // Each destroyed follower takes a third off the bar width: 1 becomes about 0.667, and
            // 0.2 would go negative, so it is clamped to 0.
            float width = BossHPBar.Instance.Width - 1f / 3f;
            if (width < 0.0f) BossHPBar.Instance.Width = 0.0f;
            else BossHPBar.Instance.Width = width;
        }
    }
}
