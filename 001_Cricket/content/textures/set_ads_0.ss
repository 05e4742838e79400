<spritesheet name="set_ads_0">
	<sprite name="set_ads_0">
		<texture name=".\textures\ads_0.png">
			<transparent>255,0,255</transparent>
		</texture>
		<animation name="ad1"><frame><x>0</x><y>0</y><w>256</w><h>64</h></frame></animation>
		<animation name="ad2"><frame><x>0</x><y>0</y><w>256</w><h>64</h></frame></animation>
	</sprite>
</spritesheet>
