/*
 * Serializable record of per-character play counters: pickups, trades, crafting, kills, gambling,
 * clears, deaths and consumable uses, plus gold totals and the time and kill count at the summit.
 * Each static helper fetches the current record with PlayerController.getRecord and does nothing
 * when it returns null. Otherwise it changes one field, or two in doRecordOnTopOfTriglav and
 * doRecordNomiss. Because the record is fetched again on every call, helpers need no setup order,
 * but any event raised while no record is available is lost.
 */
using System;
using UnityEngine;

namespace SyvoNo.Triglav
{
    [Serializable]
    public class CharacterRecordData
    {
        /// <summary>
        /// Version string of this record; CharacterSaveData's constructor sets it to the app
        /// version it is given.
        /// </summary>
        public string version = string.Empty;

        /// <summary>
        /// 複製
        /// </summary>
        public CharacterRecordData doClone()
        {
            // MemberwiseClone makes a shallow copy, but every field here is a value type or an
            // immutable string, so the clone shares no mutable state with the original.
            return this.MemberwiseClone() as CharacterRecordData;
        }


        /// <summary>
        /// 必殺技の発動回数
        /// </summary>
        public long specialAttacks;

        /// <summary>
        /// アイテムを拾った数
        /// </summary>
        public long pickUpItems;

        /// <summary>
        /// レアなアイテムを拾った数
        /// </summary>
        public long pickUpRareItems;

        /// <summary>
        /// レリックアイテムを拾った数
        /// </summary>
        public long pickUpArtifactItems;

        /// <summary>
        /// ゴールドを拾った合計量
        /// </summary>
        public long totalGold;

        /// <summary>
        /// アイテムを売った回数
        /// </summary>
        public long sellItems;

        /// <summary>
        /// アイテムを買った回数
        /// </summary>
        public long buyItems;

        /// <summary>
        /// アイテムを売却して得たゴールドの量
        /// </summary>
        public long totalSellGold;

        /// <summary>
        /// アイテムを購入して消費したゴールドの量
        /// </summary>
        public long totalBuyGold;


        /// <summary>
        /// Each counter below is a long starting at 0; most of them have a helper further down that
        /// adds one per call.
        /// </summary>
        public long banana;
        public long bananaEat;
        public long rottenBanana;
        public long bananaTrade;
        public long craftRing;
        public long craftHelm;
        public long mimicKills;
        public long lunaticKills;
        public long kaiseiKills;
        public long fatmanUltraKill;
        public long lastBossKill;
        public long gamble;
        public long arenaClear;
        public long mirrorClear;

        /// <summary>
        /// トリグラフの頂上へ到達するまでにかかった時間
        /// </summary>
        public float onTopOfTriglavTime;
        /// <summary>
        /// トリグラフの頂上へ到達するまでに葬ったモンスターの数
        /// </summary>
        public long onTopOfTriglavKills;

        /// <summary>
        /// クリアした（ラストボスを倒した）か
        /// </summary>
        public bool nomissClear;
        /// <summary>
        /// In this class only doRecordNomiss writes this flag, always together with nomissClear,
        /// and nothing here resets either flag.
        /// </summary>
        public bool triglavClear;

        /// <summary>
        /// 自分が死んだ回数
        /// </summary>
        public long death;

        /// <summary>
        /// Each use counter has a doIncUse helper below that adds one per call.
        /// </summary>
        public long reviveByPuppet;
        public long usePuppet;
        public long usePotion;
        public long usePoison;
        public long useNostrum;
        public long useElixir;
        public long useGiogan;
        public long useNectar;
        public long useHydrabrew;


        /// <summary>
        /// Per-item counters kept as longs with the record and carried along by doClone.
        /// </summary>
        public long item_GrandMonkeys;
        public long item_MartialMonkeys;
        public long item_ProudMonkeys;
        public long item_BraveMonkeys;
        public long item_CunningMonkeys;
        public long item_GraceMonkeys;
        public long item_ButterKnife;
        public long item_BusStop;
        public long item_WokWithAnEgg;
        public long item_UsedHighSocks;
        public long item_KitchenPotHolder;
        public long item_DivingGear;
        public long item_ChickenHead;
        public long item_SilkDrawers;
        public long item_SplendidSword;
        public long item_SplendidAxe;
        public long item_SplendidDagger;
        public long item_SplendidArmor;
        public long item_SplendidRing;


        /// <summary>
        /// Overwrites rather than accumulates: a second call replaces both values with the current
        /// play time and kill count. It dereferences PlayerController.instance and its stats
        /// without a check, so they must exist whenever a record does.
        /// </summary>
        public static void doRecordOnTopOfTriglav()
        {
            CharacterRecordData records = PlayerController.getRecord();
            if( records != null )
            {
                records.onTopOfTriglavTime  = PlayerController.instance.playTimeNow();
                records.onTopOfTriglavKills = PlayerController.instance.stats.kill.read();
            }
        }

        /// <summary>
        /// Marks a clear and a no-miss clear in one step; neither flag is ever set back to false
        /// here.
        /// </summary>
        public static void doRecordNomiss()
        {
            CharacterRecordData records = PlayerController.getRecord();
            if( records != null )
            {
                records.triglavClear = true;
                records.nomissClear  = true;
            }
        }

        /// <summary>
        /// Adds one per call; for example, three calls take bananaEat from 0 to 3.
        /// </summary>
        public static void doRecordEatBanana()
        {
            CharacterRecordData records = PlayerController.getRecord();
            if( records != null )
            {
                records.bananaEat++;
            }
        }

        /// <summary>
        /// gold is widened from int to long before it is added, so the total can go beyond int
        /// range; for example, 300 then 200 give 500.
        /// </summary>
        public static void doAddPlayerRecordSellGold(int gold)
        {
            CharacterRecordData records = PlayerController.getRecord();
            if( records != null )
            {
                records.totalSellGold += gold;
            }
        }

        /// <summary>
        /// Accumulates into totalBuyGold the same way the sell version does, and the sign of the
        /// argument is not checked.
        /// </summary>
        public static void doAddPlayerRecordBuyGold(int gold)
        {
            CharacterRecordData records = PlayerController.getRecord();
            if( records != null )
            {
                records.totalBuyGold += gold;
            }
        }

        /// <summary>
        /// Adds only to totalGold; sale and purchase gold are kept in their own totals, so this
        /// figure is not net of trading.
        /// </summary>
        public static void doAddPlayerRecordGold(int gold)
        {
            CharacterRecordData records = PlayerController.getRecord();
            if( records != null )
            {
                records.totalGold += gold;
            }
        }

        /// <summary>
        /// Counts one sale per call whatever the quantity or price; the gold itself is recorded by
        /// doAddPlayerRecordSellGold.
        /// </summary>
        public static void doIncPlayerRecordSellItems()
        {
            CharacterRecordData records = PlayerController.getRecord();
            if( records != null )
            {
                records.sellItems++;
            }
        }

        /// <summary>
        /// One per call; pair it with doAddPlayerRecordBuyGold to record the cost.
        /// </summary>
        public static void doIncPlayerRecordBuyItems()
        {
            CharacterRecordData records = PlayerController.getRecord();
            if( records != null )
            {
                records.buyItems++;
            }
        }

        /// <summary>
        /// Increments bananaTrade.
        /// </summary>
        public static void doIncMonkeyTrading()
        {
            CharacterRecordData records = PlayerController.getRecord();
            if( records != null )
            {
                records.bananaTrade++;
            }
        }

        /// <summary>
        /// The two craft helpers each add one to their own counter: craftRing here, craftHelm
        /// below.
        /// </summary>
        public static void doIncCraftRing()
        {
            CharacterRecordData records = PlayerController.getRecord();
            if( records != null )
            {
                records.craftRing++;
            }
        }

        public static void doIncCraftHelm()
        {
            CharacterRecordData records = PlayerController.getRecord();
            if( records != null )
            {
                records.craftHelm++;
            }
        }

        /// <summary>
        /// The kill helpers from here down to doIncLastBossKill each add one kill per call to their
        /// own field, separate from the kill total in CommonStats.
        /// </summary>
        public static void doIncMimicKill()
        {
            CharacterRecordData records = PlayerController.getRecord();
            if( records != null )
            {
                records.mimicKills++;
            }
        }

        public static void doIncFatmanUltraKill()
        {
            CharacterRecordData records = PlayerController.getRecord();
            if( records != null )
            {
                records.fatmanUltraKill++;
            }
        }

        public static void doIncLunaticKill()
        {
            CharacterRecordData records = PlayerController.getRecord();
            if( records != null )
            {
                records.lunaticKills++;
            }
        }

        public static void doIncKaiseiKill()
        {
            CharacterRecordData records = PlayerController.getRecord();
            if( records != null )
            {
                records.kaiseiKills++;
            }
        }

        /// <summary>
        /// Counts the kill only and does not touch triglavClear or nomissClear.
        /// </summary>
        public static void doIncLastBossKill()
        {
            CharacterRecordData records = PlayerController.getRecord();
            if( records != null )
            {
                records.lastBossKill++;
            }
        }

        public static void doIncGambling()
        {
            CharacterRecordData records = PlayerController.getRecord();
            if( records != null )
            {
                records.gamble++;
            }
        }

        /// <summary>
        /// Arena and mirror clears are counted per call, so clearing the same room twice counts
        /// twice.
        /// </summary>
        public static void doIncClearArena()
        {
            CharacterRecordData records = PlayerController.getRecord();
            if( records != null )
            {
                records.arenaClear++;
            }
        }

        public static void doIncClearMirrorRoom()
        {
            CharacterRecordData records = PlayerController.getRecord();
            if( records != null )
            {
                records.mirrorClear++;
            }
        }

        /// <summary>
        /// The use helpers from here to the end each add one to their own counter.
        /// </summary>
        public static void doIncUsePuppet()
        {
            CharacterRecordData records = PlayerController.getRecord();
            if( records != null )
            {
                records.usePuppet++;
            }
        }

        public static void doIncUsePotion()
        {
            CharacterRecordData records = PlayerController.getRecord();
            if( records != null )
            {
                records.usePotion++;
            }
        }

        public static void doIncUsePoison()
        {
            CharacterRecordData records = PlayerController.getRecord();
            if( records != null )
            {
                records.usePoison++;
            }
        }

        public static void doIncUseNostrum()
        {
            CharacterRecordData records = PlayerController.getRecord();
            if( records != null )
            {
                records.useNostrum++;
            }
        }

        public static void doIncUseElixir()
        {
            CharacterRecordData records = PlayerController.getRecord();
            if( records != null )
            {
                records.useElixir++;
            }
        }

        public static void doIncUseGiogan()
        {
            CharacterRecordData records = PlayerController.getRecord();
            if( records != null )
            {
                records.useGiogan++;
            }
        }

        public static void doIncUseNectar()
        {
            CharacterRecordData records = PlayerController.getRecord();
            if( records != null )
            {
                records.useNectar++;
            }
        }

        public static void doIncUseHydrabrew()
        {
            CharacterRecordData records = PlayerController.getRecord();
            if( records != null )
            {
                records.useHydrabrew++;
            }
        }

    } /* class */
} /* namespace */
