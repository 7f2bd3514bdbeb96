/*
 * Defines logical-node classes as subclasses of LNBase, each constructor passing a class code, a
 * prefix, the node instance, a type id and the device instance to the base. Nodes with a fixed
 * signal set declare their data objects as public fields named after those objects. The GOOSE and
 * binary-input nodes instead build numbered Ind entries in a loop, add them to publicDoiList and
 * then call SetFullName. The XSWI, SIMG, SIML and XCBR nodes let the caller choose a prefix, while
 * the GGIO nodes fix theirs.
 */
using Components.Dataset.Model;
using Components.GOOSE.Model;
using Components.IEC61850.Base;
using Components.IEC61850.Base.Types;
using Components.Logic.Model;
using Components.ReportControlBlock.Model;
using OpenSCL;
using OpenSCL.TypeDefinitions;

namespace MU320Configurator.Model
{
    /// <summary>
    /// Holds forty-eight indications in six blocks of eight, each block starting one past a
    /// multiple of sixteen: Ind1 to Ind8, Ind17 to Ind24, and so on up to Ind81 to Ind88. Ind9 to
    /// Ind16 and the other gaps do not exist on this node. Unlike the looped GGIO nodes, these are
    /// named fields, not entries added to publicDoiList.
    /// </summary>
    public class Cmdoutggio : LNBase
    {
        public SpsDOI Ind1 = new SpsDOI("Ind1");
        public SpsDOI Ind2 = new SpsDOI("Ind2");
        public SpsDOI Ind3 = new SpsDOI("Ind3");
        public SpsDOI Ind4 = new SpsDOI("Ind4");
        public SpsDOI Ind5 = new SpsDOI("Ind5");
        public SpsDOI Ind6 = new SpsDOI("Ind6");
        public SpsDOI Ind7 = new SpsDOI("Ind7");
        public SpsDOI Ind8 = new SpsDOI("Ind8");
        public SpsDOI Ind17 = new SpsDOI("Ind17");
        public SpsDOI Ind18 = new SpsDOI("Ind18");
        public SpsDOI Ind19 = new SpsDOI("Ind19");
        public SpsDOI Ind20 = new SpsDOI("Ind20");
        public SpsDOI Ind21 = new SpsDOI("Ind21");
        public SpsDOI Ind22 = new SpsDOI("Ind22");
        public SpsDOI Ind23 = new SpsDOI("Ind23");
        public SpsDOI Ind24 = new SpsDOI("Ind24");
        public SpsDOI Ind33 = new SpsDOI("Ind33");
        public SpsDOI Ind34 = new SpsDOI("Ind34");
        public SpsDOI Ind35 = new SpsDOI("Ind35");
        public SpsDOI Ind36 = new SpsDOI("Ind36");
        public SpsDOI Ind37 = new SpsDOI("Ind37");
        public SpsDOI Ind38 = new SpsDOI("Ind38");
        public SpsDOI Ind39 = new SpsDOI("Ind39");
        public SpsDOI Ind40 = new SpsDOI("Ind40");
        public SpsDOI Ind49 = new SpsDOI("Ind49");
        public SpsDOI Ind50 = new SpsDOI("Ind50");
        public SpsDOI Ind51 = new SpsDOI("Ind51");
        public SpsDOI Ind52 = new SpsDOI("Ind52");
        public SpsDOI Ind53 = new SpsDOI("Ind53");
        public SpsDOI Ind54 = new SpsDOI("Ind54");
        public SpsDOI Ind55 = new SpsDOI("Ind55");
        public SpsDOI Ind56 = new SpsDOI("Ind56");
        public SpsDOI Ind65 = new SpsDOI("Ind65");
        public SpsDOI Ind66 = new SpsDOI("Ind66");
        public SpsDOI Ind67 = new SpsDOI("Ind67");
        public SpsDOI Ind68 = new SpsDOI("Ind68");
        public SpsDOI Ind69 = new SpsDOI("Ind69");
        public SpsDOI Ind70 = new SpsDOI("Ind70");
        public SpsDOI Ind71 = new SpsDOI("Ind71");
        public SpsDOI Ind72 = new SpsDOI("Ind72");
        public SpsDOI Ind81 = new SpsDOI("Ind81");
        public SpsDOI Ind82 = new SpsDOI("Ind82");
        public SpsDOI Ind83 = new SpsDOI("Ind83");
        public SpsDOI Ind84 = new SpsDOI("Ind84");
        public SpsDOI Ind85 = new SpsDOI("Ind85");
        public SpsDOI Ind86 = new SpsDOI("Ind86");
        public SpsDOI Ind87 = new SpsDOI("Ind87");
        public SpsDOI Ind88 = new SpsDOI("Ind88");
        /// <summary>
        /// "CMDOUT" is passed both in the position where the other nodes pass their prefix and as
        /// the type id, so callers choose only the two instance strings.
        /// </summary>
        public Cmdoutggio(string ldInst, string lnInst) : base("GGIO", "CMDOUT", lnInst, "CMDOUT", ldInst) { }
    }
    /// <summary>
    /// Holds the same data objects as Xcbr except OpTr. A change to one of the two classes is not
    /// carried over to the other.
    /// </summary>
    public class Xswi : LNBase
    {
        public EnsDOI<HealthEnum> EEHealth = new EnsDOI<HealthEnum>("EEHealth");
        public SpsDOI Loc = new SpsDOI("Loc");

        public InsDOI OpCnt = new InsDOI("OpCnt");
        public DpcDOI Pos = new DpcDOI("Pos");
        public SpcDOI BlkOpn = new SpcDOI("BlkOpn");
        public SpcDOI BlkCls = new SpcDOI("BlkCls");
        public SpsDOI OpOpn = new SpsDOI("OpOpn");
        public SpsDOI OpCls = new SpsDOI("OpCls");
        public SpsDOI OpnCol = new SpsDOI("OpnCol");
        public SpsDOI ClsCol = new SpsDOI("ClsCol");

        /// <summary>
        /// The prefix defaults to the empty string, and the type id is fixed. Every instance
        /// therefore names the same type, whatever its prefix or instance.
        /// </summary>
        public Xswi(string ldInst, string lnInst, string prefix = "") :
            base("XSWI", prefix, lnInst, "XSWI_TYPE", ldInst)
        { }
    }
    public class Gooseggio : LNBase
    {
        /// <summary>
        /// Sets how many Ind entries each constructor creates. It is read at construction and
        /// shared by every Gooseggio, so a change affects only nodes built afterwards. With 32 the
        /// loop yields Ind1 to Ind32, and with zero or less it yields none.
        /// </summary>
        public static int IndCounter = 32;
        public Gooseggio(string ldInst, string lnInst) : base("GGIO", "GOOSE", lnInst, "GGIO_GOOSE", ldInst) 
        {
            // The loop starts at 1 and includes IndCounter, which matches the one-based Ind names.
            for (int i = 1; i <= IndCounter; i++)
            {
                SpsDOI ind = new SpsDOI("Ind" + i);
                publicDoiList.Add(ind);
            }
            // This call comes after the loop, so the entries added above are already in
            // publicDoiList when it runs.
            base.SetFullName();
        }
    }
    /// <summary>
    /// Holds eight fixed indications. Siml shares InsAlm, InsBlk, InsTr, TmpAlm, InsLevMax and
    /// InsLevMin with this node but has no PresAlm or DenAlm.
    /// </summary>
    public class Simg : LNBase
    {
        public SpsDOI InsAlm = new SpsDOI("InsAlm");
        public SpsDOI InsBlk = new SpsDOI("InsBlk");
        public SpsDOI InsTr = new SpsDOI("InsTr");
        public SpsDOI PresAlm = new SpsDOI("PresAlm");
        public SpsDOI DenAlm = new SpsDOI("DenAlm");
        public SpsDOI TmpAlm = new SpsDOI("TmpAlm");
        public SpsDOI InsLevMax = new SpsDOI("InsLevMax");
        public SpsDOI InsLevMin = new SpsDOI("InsLevMin");
        
        /// <summary>
        /// An omitted prefix is the empty string, and the type id does not depend on it.
        /// </summary>
        public Simg(string ldInst, string lnInst, string prefix = "") :
            base("SIMG", prefix, lnInst, "SIMG_TYPE", ldInst)
        { }
    }
    /// <summary>
    /// The binary-input node: sixteen indications per slot, Ind1..Ind96 for the six slots C to H.
    /// Prefix and type id are both fixed to "BININ", as on the output side.
    /// </summary>
    public class Bininggio : LNBase
    {
        public Bininggio(string ldInst, string lnInst) : base("GGIO", "BININ", lnInst, "BININ", ldInst)
        {
            // 6 * 16 = 96 iterations create Ind1 to Ind96 as SpsDOI entries of publicDoiList, not
            // as named fields.
            for (int i = 1; i <= 6 * 16; i++)
                publicDoiList.Add(new SpsDOI("Ind" + i));
            // As in Gooseggio, this call runs only once all 96 entries are in the list.
            base.SetFullName();
        }
    }
    /// <summary>
    /// The liquid-insulation node, type id SIML_TYPE: insulation alarm, block and trip, the
    /// temperature, gas, level, hydrogen and moisture signals.
    /// </summary>
    public class Siml : LNBase
    {
        public SpsDOI InsAlm = new SpsDOI("InsAlm");
        public SpsDOI InsBlk = new SpsDOI("InsBlk");
        public SpsDOI InsTr = new SpsDOI("InsTr");
        public SpsDOI TmpAlm = new SpsDOI("TmpAlm");
        public SpsDOI GasInsAlm = new SpsDOI("GasInsAlm");
        public SpsDOI GasInsTr = new SpsDOI("GasInsTr");
        public SpsDOI GasFlwTr = new SpsDOI("GasFlwTr");
        public SpsDOI InsLevMax = new SpsDOI("InsLevMax");
        public SpsDOI InsLevMin = new SpsDOI("InsLevMin");
        public SpsDOI H2Alm = new SpsDOI("H2Alm");
        public SpsDOI H2Wrn = new SpsDOI("H2Wrn");
        public SpsDOI MstAlm = new SpsDOI("MstAlm");
        public SpsDOI MstWrn = new SpsDOI("MstWrn");

        /// <summary>
        /// SimlLogic builds this node with its own lnPrefix argument. A caller that omits the
        /// prefix gets the empty string.
        /// </summary>
        public Siml(string ldInst, string lnInst, string prefix = "") :
            base("SIML", prefix, lnInst, "SIML_TYPE", ldInst)
        { }
    }
    /// <summary>
    /// Holds eleven data objects, the ten of Xswi plus OpTr, with its own fixed type id.
    /// </summary>
    public class Xcbr : LNBase
    {
        public EnsDOI<HealthEnum> EEHealth = new EnsDOI<HealthEnum>("EEHealth");
        public SpsDOI Loc = new SpsDOI("Loc");

        public InsDOI OpCnt = new InsDOI("OpCnt");
        public DpcDOI Pos = new DpcDOI("Pos");
        public SpcDOI BlkOpn = new SpcDOI("BlkOpn");
        public SpcDOI BlkCls = new SpcDOI("BlkCls");
        public SpsDOI OpOpn = new SpsDOI("OpOpn");
        public SpsDOI OpCls = new SpsDOI("OpCls");
        public SpsDOI OpnCol = new SpsDOI("OpnCol");
        public SpsDOI ClsCol = new SpsDOI("ClsCol");
        public SpsDOI OpTr = new SpsDOI("OpTr");

        /// <summary>
        /// Because the type id is fixed, a prefixed breaker node names the same type as an
        /// unprefixed one.
        /// </summary>
        public Xcbr(string ldInst, string lnInst, string prefix = "") :
            base("XCBR", prefix, lnInst, "XCBR_TYPE", ldInst)
        { }
    }
}
