/*
 * Declares enumerations whose members carry explicit integer values, numbered from zero in
 * declaration order, with no logic attached.
 */
namespace DalraNor.Model {
    public enum DownLoadState {
        
        /// <summary>
        /// Because completed is zero, it is also the default of any unassigned DownLoadState field
        /// or array element, so an unset state reads as completed.
        /// </summary>
        completed = 0,
        
        cancelled = 1,
        
        interrupted = 2,
    }
    
    public enum HomeExecuteEnum {
        
        OpenMakePPT = 0,
        
        OpenResource = 1,
        
        OpenCutPic = 2,
        
        OpenToolBox = 3,
        
        OpenOnline = 4,
    }
    
    public enum ImageUpLoadEnum {
        
        Koutu = 0,
        
        ColorDesign = 1,
        
        FiltersDesign = 2,
    }
    
    public enum PPTOpenWindowEnum {
        
        OpenLogin = 0,
        
        OpenUserInfo = 1,
        
        OpenResource = 2,
        
        OpenKefu = 3,
    }
    
    public enum PPTResourceRouterEnum {
        
        suit = 0,
        
        page = 1,
        
        photo = 2,
        
        icon = 3,
        
        shape = 4,
        
        illustration = 5,
    }
    
    public enum PasteSlideEnum {
        
        /// <summary>
        /// Paste is zero and therefore the default when no choice is set.
        /// </summary>
        Paste = 0,
        
        PasteSourceFormatting = 1,
    }
    
    /// <summary>
    /// Casting an int to SystemUrlType succeeds even outside zero to nine, so a switch over it
    /// needs a default branch for such values.
    /// </summary>
    public enum SystemUrlType {
        
        HelpUrl = 0,
        
        OrcUrl = 1,
        
        TextMarginUrl = 2,
        
        LineHeightUrl = 3,
        
        CopySameUrl = 4,
        
        TextVectorUrl = 5,
        
        CutoutUrl = 6,
        
        OnlinePSUrl = 7,
        
        OnlinePuzzleUrl = 8,
        
        DownVSTOUrl = 9,
    }
}
